// Stand-in for the outside criteria language (DevExpress.Data.Filtering.Helpers): the tokenizer
// and the evaluator that runs criteria over objects through a context descriptor.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Helpers {
	public class EvaluatorProperty {
		public readonly string PropertyPath;
		public EvaluatorProperty(string propertyPath) { PropertyPath = propertyPath; }
	}

	/// <summary>
	/// Tells the evaluator how to read a property, a nested object and a collection of a source.
	/// </summary>
	public abstract class EvaluatorContextDescriptor {
		public abstract object GetPropertyValue(object source, EvaluatorProperty propertyPath);
		public abstract EvaluatorContext GetNestedContext(object source, string propertyPath);
		public abstract IEnumerable GetCollectionContexts(object source, string collectionName);
	}

	public class EvaluatorContext {
		public readonly EvaluatorContextDescriptor Descriptor;
		public readonly object Source;
		public EvaluatorContext(EvaluatorContextDescriptor descriptor, object source) {
			Descriptor = descriptor;
			Source = source;
		}
	}

	/// <summary>
	/// One context per item of the collection.
	/// </summary>
	public class CollectionContexts : IEnumerable {
		readonly EvaluatorContextDescriptor descriptor;
		readonly IEnumerable items;
		public CollectionContexts(EvaluatorContextDescriptor descriptor, IEnumerable items) {
			this.descriptor = descriptor;
			this.items = items;
		}
		public IEnumerator GetEnumerator() {
			foreach(object item in items)
				yield return new EvaluatorContext(descriptor, item);
		}
	}

	/// <summary>
	/// Evaluates criteria over the source of a context. Null in gives null out, as in SQL, so a
	/// comparison with null is neither true nor false.
	/// </summary>
	public class ExpressionEvaluatorCore {
		readonly bool caseSensitive;
		public ExpressionEvaluatorCore(bool caseSensitive) { this.caseSensitive = caseSensitive; }
		public object Evaluate(EvaluatorContext context, CriteriaOperator op) {
			if(ReferenceEquals(op, null)) return null;
			if(op is OperandProperty) return GetProperty(context, ((OperandProperty)op).PropertyName);
			if(op is OperandValue) return ((OperandValue)op).Value;
			if(op is BinaryOperator) {
				BinaryOperator binary = (BinaryOperator)op;
				return EvaluateBinary(binary.OperatorType, Evaluate(context, binary.LeftOperand), Evaluate(context, binary.RightOperand));
			}
			if(op is GroupOperator) {
				GroupOperator group = (GroupOperator)op;
				// And stops at false, Or at true; otherwise a null operand makes the result null.
				bool stopValue = group.OperatorType == GroupOperatorType.Or;
				bool sawNull = false;
				foreach(CriteriaOperator operand in group.Operands) {
					object value = Evaluate(context, operand);
					if(value == null) sawNull = true;
					else if(Convert.ToBoolean(value) == stopValue) return stopValue;
				}
				return sawNull ? null : (object)!stopValue;
			}
			if(op is UnaryOperator) {
				UnaryOperator unary = (UnaryOperator)op;
				object value = Evaluate(context, unary.Operand);
				if(unary.OperatorType == UnaryOperatorType.IsNull) return value == null || value is DBNull;
				return value == null ? null : (object)!Convert.ToBoolean(value);
			}
			if(op is InOperator) {
				InOperator inOperator = (InOperator)op;
				object left = Evaluate(context, inOperator.LeftOperand);
				if(left == null) return null;
				foreach(CriteriaOperator item in inOperator.Operands)
					if(true.Equals(EvaluateBinary(BinaryOperatorType.Equal, left, Evaluate(context, item)))) return true;
				return false;
			}
			// Any other operator, such as a FunctionOperator or a BetweenOperator, fails the cast
			// to AggregateOperand here and throws an InvalidCastException. The DevExpress
			// evaluator computes functions and ranges instead.
			return EvaluateAggregate(context, (AggregateOperand)op);
		}
		/// <summary>
		/// A dotted path reads each part but the last through a nested context.
		/// </summary>
		object GetProperty(EvaluatorContext context, string path) {
			int dot = path.IndexOf('.');
			if(dot < 0) return context.Descriptor.GetPropertyValue(context.Source, new EvaluatorProperty(path));
			EvaluatorContext nested = context.Descriptor.GetNestedContext(context.Source, path.Substring(0, dot));
			return nested == null ? null : GetProperty(nested, path.Substring(dot + 1));
		}
		/// <summary>
		/// Aggregates the items of the collection (of the group's rows at the top level) that meet
		/// the condition; Sum, Min, Max and Avg skip nulls and give null over no values.
		/// </summary>
		object EvaluateAggregate(EvaluatorContext context, AggregateOperand aggregate) {
			string collection = aggregate.IsTopLevel ? null : aggregate.CollectionProperty.PropertyName;
			int count = 0;
			object result = null;
			foreach(EvaluatorContext item in context.Descriptor.GetCollectionContexts(context.Source, collection)) {
				if(!ReferenceEquals(aggregate.Condition, null) && !true.Equals(Evaluate(item, aggregate.Condition))) continue;
				if(aggregate.AggregateType == Aggregate.Exists) return true;
				if(aggregate.AggregateType == Aggregate.Count && ReferenceEquals(aggregate.AggregatedExpression, null)) {
					count++;
					continue;
				}
				object value = Evaluate(item, aggregate.AggregatedExpression);
				if(value == null || value is DBNull) continue;
				count++;
				if(result == null) result = value;
				else if(aggregate.AggregateType == Aggregate.Sum || aggregate.AggregateType == Aggregate.Avg) result = EvaluateBinary(BinaryOperatorType.Plus, result, value);
				else if(aggregate.AggregateType == Aggregate.Min && Compare(value, result) < 0) result = value;
				else if(aggregate.AggregateType == Aggregate.Max && Compare(value, result) > 0) result = value;
			}
			switch(aggregate.AggregateType) {
				case Aggregate.Exists: return false;
				case Aggregate.Count: return count;
				case Aggregate.Avg: return result == null ? null : EvaluateBinary(BinaryOperatorType.Divide, result, count);
				default: return result;
			}
		}
		object EvaluateBinary(BinaryOperatorType type, object left, object right) {
			if(left is DBNull) left = null;
			if(right is DBNull) right = null;
			if(left == null || right == null) return null;
			switch(type) {
				case BinaryOperatorType.Equal: return Compare(left, right) == 0;
				case BinaryOperatorType.NotEqual: return Compare(left, right) != 0;
				case BinaryOperatorType.Greater: return Compare(left, right) > 0;
				case BinaryOperatorType.GreaterOrEqual: return Compare(left, right) >= 0;
				case BinaryOperatorType.Less: return Compare(left, right) < 0;
				case BinaryOperatorType.LessOrEqual: return Compare(left, right) <= 0;
				case BinaryOperatorType.Like: return LikeData.Match(left.ToString(), right.ToString(), caseSensitive);
				case BinaryOperatorType.Plus:
					if(left is string || right is string) return left.ToString() + right.ToString();
					break;
			}
			return Arithmetic(type, left, right);
		}
		static bool IsNumber(object value) {
			TypeCode code = Type.GetTypeCode(value.GetType());
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}
		/// <summary>
		/// Integers stay integers but for division, which gives a fractional result; decimals stay
		/// decimals; anything with a double is a double.
		/// </summary>
		static object Arithmetic(BinaryOperatorType type, object left, object right) {
			TypeCode l = Type.GetTypeCode(left.GetType()), r = Type.GetTypeCode(right.GetType());
			bool isDouble = l == TypeCode.Double || l == TypeCode.Single || r == TypeCode.Double || r == TypeCode.Single;
			if(isDouble || ((l != TypeCode.Decimal && r != TypeCode.Decimal) && type == BinaryOperatorType.Divide)) {
				double a = Convert.ToDouble(left), b = Convert.ToDouble(right);
				switch(type) {
					case BinaryOperatorType.Plus: return a + b;
					case BinaryOperatorType.Minus: return a - b;
					case BinaryOperatorType.Multiply: return a * b;
					default: return a / b;
				}
			}
			if(l == TypeCode.Decimal || r == TypeCode.Decimal) {
				decimal a = Convert.ToDecimal(left), b = Convert.ToDecimal(right);
				switch(type) {
					case BinaryOperatorType.Plus: return a + b;
					case BinaryOperatorType.Minus: return a - b;
					case BinaryOperatorType.Multiply: return a * b;
					default: return a / b;
				}
			}
			long x = Convert.ToInt64(left), y = Convert.ToInt64(right);
			long result = type == BinaryOperatorType.Plus ? x + y : type == BinaryOperatorType.Minus ? x - y : x * y;
			bool wide = l == TypeCode.Int64 || l == TypeCode.UInt64 || r == TypeCode.Int64 || r == TypeCode.UInt64;
			return wide || result > int.MaxValue || result < int.MinValue ? (object)result : (int)result;
		}
		int Compare(object left, object right) {
			if(IsNumber(left) && IsNumber(right)) {
				if(left is double || left is float || right is double || right is float)
					return Convert.ToDouble(left).CompareTo(Convert.ToDouble(right));
				return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
			}
			if(left is string || right is string)
				return string.Compare(left.ToString(), right.ToString(), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
			if(left.GetType() != right.GetType() && right is IConvertible)
				right = Convert.ChangeType(right, left.GetType(), CultureInfo.InvariantCulture);
			IComparable comparable = left as IComparable;
			if(comparable != null) return comparable.CompareTo(right);
			return left.Equals(right) ? 0 : -1;
		}
	}

	public static class LikeData {
		/// <summary>
		/// A Like pattern matching the text that starts with value; its wildcards match themselves.
		/// </summary>
		public static string CreateStartsWithPattern(string value) {
			return Escape(value) + "%";
		}
		static string Escape(string value) {
			StringBuilder result = new StringBuilder();
			foreach(char c in value) {
				if(c == '%' || c == '_' || c == '[') result.Append('[').Append(c).Append(']');
				else result.Append(c);
			}
			return result.ToString();
		}
		/// <summary>
		/// % matches any run of characters, _ any one, [abc] one of those listed.
		/// </summary>
		public static bool Match(string text, string pattern, bool caseSensitive) {
			StringBuilder regex = new StringBuilder("^");
			for(int i = 0; i < pattern.Length; i++) {
				char c = pattern[i];
				int close = c == '[' ? pattern.IndexOf(']', i + 2) : -1;
				if(c == '%') regex.Append(".*");
				else if(c == '_') regex.Append('.');
				else if(close > 0) {
					regex.Append('[').Append(Regex.Escape(pattern.Substring(i + 1, close - i - 1)).Replace("]", "\\]")).Append(']');
					i = close;
				} else regex.Append(Regex.Escape(c.ToString()));
			}
			RegexOptions options = RegexOptions.Singleline | (caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
			return Regex.IsMatch(text, regex.Append('$').ToString(), options);
		}
	}

	/// <summary>
	/// Splits criteria text into tokens. CurrentValue holds an OperandProperty for [Name], an
	/// OperandValue for a literal, or the word of an identifier; CurrentToken is then Property,
	/// Value or Identifier. A punctuation mark is its own char, and a two-char comparison one of
	/// LessOrEqual, GreaterOrEqual or NotEqual. A [ right after a property opens a condition.
	/// </summary>
	public class CriteriaLexer {
		public const int Property = 0x10001, Value = 0x10002, Identifier = 0x10003, LessOrEqual = 0x10004, GreaterOrEqual = 0x10005, NotEqual = 0x10006;
		readonly TextReader reader;
		public CriteriaLexer(TextReader reader) { this.reader = reader; }
		public object CurrentValue;
		public int CurrentToken;
		public bool Advance() {
			while(reader.Peek() >= 0 && char.IsWhiteSpace((char)reader.Peek())) reader.Read();
			int next = reader.Read();
			bool afterProperty = CurrentToken == Property;
			CurrentValue = null;
			if(next < 0) {
				CurrentToken = 0;
				return false;
			}
			char c = (char)next;
			if(c == '[' && !afterProperty) {
				CurrentValue = new OperandProperty(ReadUntil(']'));
				CurrentToken = Property;
			} else if(c == '\'') {
				StringBuilder text = new StringBuilder(ReadUntil('\''));
				while(reader.Peek() == '\'') {
					reader.Read();
					text.Append('\'').Append(ReadUntil('\''));
				}
				SetValue(text.ToString());
			} else if(c == '#') {
				SetValue(DateTime.Parse(ReadUntil('#'), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
			} else if(c == '{') {
				SetValue(new Guid(ReadUntil('}')));
			} else if(char.IsDigit(c)) {
				SetValue(ReadNumber(c));
			} else if(char.IsLetter(c) || c == '_') {
				string word = c + ReadWhile(ch => char.IsLetterOrDigit(ch) || ch == '_');
				if(string.Equals(word, "null", StringComparison.OrdinalIgnoreCase)) SetValue(null);
				else if(string.Equals(word, "true", StringComparison.OrdinalIgnoreCase)) SetValue(true);
				else if(string.Equals(word, "false", StringComparison.OrdinalIgnoreCase)) SetValue(false);
				else {
					CurrentValue = word;
					CurrentToken = Identifier;
				}
			} else if(c == '<' && reader.Peek() == '=') {
				reader.Read();
				CurrentToken = LessOrEqual;
			} else if(c == '>' && reader.Peek() == '=') {
				reader.Read();
				CurrentToken = GreaterOrEqual;
			} else if((c == '<' && reader.Peek() == '>') || (c == '!' && reader.Peek() == '=')) {
				reader.Read();
				CurrentToken = NotEqual;
			} else if("()[],.+-*/=<>".IndexOf(c) >= 0) {
				CurrentToken = c;
			} else {
				throw new CriteriaParserException("Unexpected character '" + c + "'");
			}
			return true;
		}
		void SetValue(object value) {
			CurrentValue = new OperandValue(value);
			CurrentToken = Value;
		}
		string ReadUntil(char end) {
			StringBuilder text = new StringBuilder();
			for(int next = reader.Read(); next != end; next = reader.Read()) {
				if(next < 0) throw new CriteriaParserException("Missing " + end);
				text.Append((char)next);
			}
			return text.ToString();
		}
		string ReadWhile(Func<char, bool> accept) {
			StringBuilder text = new StringBuilder();
			while(reader.Peek() >= 0 && accept((char)reader.Peek())) text.Append((char)reader.Read());
			return text.ToString();
		}
		object ReadNumber(char first) {
			string digits = first + ReadWhile(ch => char.IsDigit(ch) || ch == '.');
			if(reader.Peek() == 'E') {
				digits += (char)reader.Read();
				if(reader.Peek() == '-' || reader.Peek() == '+') digits += (char)reader.Read();
				digits += ReadWhile(char.IsDigit);
			}
			CultureInfo inv = CultureInfo.InvariantCulture;
			int suffix = reader.Peek();
			if(suffix == 'L') { reader.Read(); return long.Parse(digits, inv); }
			if(suffix == 'm') { reader.Read(); return decimal.Parse(digits, NumberStyles.Float, inv); }
			if(digits.IndexOfAny(new[] { '.', 'E' }) >= 0) return double.Parse(digits, NumberStyles.Float, inv);
			int result;
			if(int.TryParse(digits, NumberStyles.None, inv, out result)) return result;
			return long.Parse(digits, inv);
		}
	}
}
