// Stand-in for the outside criteria language (DevExpress.Data.Filtering): the operator classes that
// build filter expressions, written from what this program's callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Data.Filtering {
	/// <summary>
	/// Only comparisons, Like and the four arithmetic operators are defined in this stub, unlike
	/// DevExpress, whose BinaryOperatorType also has Modulo, BitwiseAnd, BitwiseOr and BitwiseXor.
	/// </summary>
	public enum BinaryOperatorType { Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Like, Plus, Minus, Multiply, Divide }
	public enum GroupOperatorType { And, Or }
	/// <summary>
	/// Only Not and IsNull are defined here, unlike DevExpress, whose UnaryOperatorType also has
	/// Minus, Plus and BitwiseNot; the parser here folds a leading minus into the literal value
	/// instead.
	/// </summary>
	public enum UnaryOperatorType { Not, IsNull }
	/// <summary>
	/// DevExpress's Aggregate also has Single, which is missing here, so the parser here rejects
	/// Single as an unknown function.
	/// </summary>
	public enum Aggregate { Exists, Count, Max, Min, Avg, Sum }

	public class CriteriaOperatorCollection : List<CriteriaOperator> {
		public CriteriaOperatorCollection() { }
		public CriteriaOperatorCollection(IEnumerable<CriteriaOperator> items) : base(items) { }
	}

	/// <summary>
	/// Base of every criteria node. The operators build new nodes rather than compare, so callers
	/// test for null with ReferenceEquals; two nodes are equal when their criteria text is.
	/// </summary>
	public abstract class CriteriaOperator {
		/// <summary>
		/// This stub takes no parameter values, and a ? placeholder throws in the lexer, unlike
		/// DevExpress, whose Parse also has an overload that fills each ? from the values passed.
		/// </summary>
		public static CriteriaOperator Parse(string text) {
			if(string.IsNullOrEmpty(text)) return null;
			return new Helpers.CriteriaParser(text).Parse();
		}
		public static string ToString(CriteriaOperator op) {
			return ReferenceEquals(op, null) ? null : op.ToString();
		}
		public static CriteriaOperator And(params CriteriaOperator[] operands) {
			GroupOperator result = new GroupOperator(GroupOperatorType.And);
			foreach(CriteriaOperator op in operands)
				if(!ReferenceEquals(op, null)) result.Operands.Add(op);
			if(result.Operands.Count == 0) return null;
			return result.Operands.Count == 1 ? result.Operands[0] : result;
		}
		/// <summary>
		/// Only &amp; is overloaded in this stub, unlike DevExpress, which also overloads | and !
		/// and offers Or beside And.
		/// </summary>
		public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right) {
			return And(left, right);
		}
		public static BinaryOperator operator ==(CriteriaOperator left, CriteriaOperator right) {
			return new BinaryOperator(left, right, BinaryOperatorType.Equal);
		}
		public static BinaryOperator operator !=(CriteriaOperator left, CriteriaOperator right) {
			return new BinaryOperator(left, right, BinaryOperatorType.NotEqual);
		}
		public static BinaryOperator operator /(CriteriaOperator left, CriteriaOperator right) {
			return new BinaryOperator(left, right, BinaryOperatorType.Divide);
		}
		public UnaryOperator IsNull() {
			return new UnaryOperator(UnaryOperatorType.IsNull, this);
		}
		public UnaryOperator IsNotNull() {
			return new UnaryOperator(UnaryOperatorType.Not, IsNull());
		}
		public abstract override string ToString();
		/// <summary>
		/// An operand as it stands inside another operator: in parentheses unless it is a single term.
		/// </summary>
		internal static string Wrap(CriteriaOperator op) {
			if(ReferenceEquals(op, null)) return "null";
			bool compound = op is BinaryOperator || op is GroupOperator || op is UnaryOperator || op is InOperator;
			return compound ? "(" + op.ToString() + ")" : op.ToString();
		}
		public override bool Equals(object obj) {
			CriteriaOperator other = obj as CriteriaOperator;
			return !ReferenceEquals(other, null) && other.GetType() == GetType() && other.ToString() == ToString();
		}
		public override int GetHashCode() {
			return ToString().GetHashCode();
		}
	}

	public class OperandProperty : CriteriaOperator {
		public string PropertyName;
		public OperandProperty() { }
		public OperandProperty(string propertyName) { PropertyName = propertyName; }
		/// <summary>
		/// The collection this property names, filtered by the condition, ready for an aggregate.
		/// </summary>
		public AggregateOperand this[CriteriaOperator condition] {
			get { return new AggregateOperand(this, null, Aggregate.Exists, condition); }
		}
		public override string ToString() { return "[" + PropertyName + "]"; }
	}

	public class OperandValue : CriteriaOperator {
		public object Value;
		public OperandValue() { }
		public OperandValue(object value) { Value = value; }
		public override string ToString() { return ValueToString(Value); }
		/// <summary>
		/// Literals read back as the same type: 'text' with doubled quotes, 5, 5L, 5.5, 5.5m, True,
		/// {guid}, #date#, null. Bytes show as their hex text, '01-0A'.
		/// </summary>
		public static string ValueToString(object value) {
			if(value == null || value is DBNull) return "null";
			if(value is string || value is char) return "'" + value.ToString().Replace("'", "''") + "'";
			if(value is bool) return (bool)value ? "True" : "False";
			if(value is byte[]) return "'" + BitConverter.ToString((byte[])value) + "'";
			if(value is Guid) return "{" + value.ToString() + "}";
			if(value is DateTime) return "#" + ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) + "#";
			if(value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
			if(value is long || value is ulong || value is uint) return Convert.ToString(value, CultureInfo.InvariantCulture) + "L";
			if(value is decimal) return ((decimal)value).ToString(CultureInfo.InvariantCulture) + "m";
			if(value is double || value is float) {
				string text = Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture);
				return text.IndexOfAny(new[] { '.', 'E' }) >= 0 ? text : text + ".0";
			}
			if(value is IConvertible && Type.GetTypeCode(value.GetType()) != TypeCode.Object) return Convert.ToString(value, CultureInfo.InvariantCulture);
			return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
		}
	}

	public class BinaryOperator : CriteriaOperator {
		public CriteriaOperator LeftOperand, RightOperand;
		public BinaryOperatorType OperatorType;
		public BinaryOperator(string propertyName, object value)
			: this(new OperandProperty(propertyName), new OperandValue(value), BinaryOperatorType.Equal) { }
		public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type) {
			LeftOperand = left;
			RightOperand = right;
			OperatorType = type;
		}
		public override string ToString() {
			return Wrap(LeftOperand) + " " + OperatorText(OperatorType) + " " + Wrap(RightOperand);
		}
		internal static string OperatorText(BinaryOperatorType type) {
			switch(type) {
				case BinaryOperatorType.Equal: return "=";
				case BinaryOperatorType.NotEqual: return "<>";
				case BinaryOperatorType.Greater: return ">";
				case BinaryOperatorType.GreaterOrEqual: return ">=";
				case BinaryOperatorType.Less: return "<";
				case BinaryOperatorType.LessOrEqual: return "<=";
				case BinaryOperatorType.Like: return "Like";
				case BinaryOperatorType.Plus: return "+";
				case BinaryOperatorType.Minus: return "-";
				case BinaryOperatorType.Multiply: return "*";
				default: return "/";
			}
		}
	}

	public class GroupOperator : CriteriaOperator {
		public GroupOperatorType OperatorType;
		public readonly CriteriaOperatorCollection Operands = new CriteriaOperatorCollection();
		public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands) {
			OperatorType = type;
			Operands.AddRange(operands);
		}
		public override string ToString() {
			List<string> parts = new List<string>();
			foreach(CriteriaOperator op in Operands)
				parts.Add(op is GroupOperator ? Wrap(op) : ToString(op));
			return string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", parts.ToArray());
		}
	}

	public class UnaryOperator : CriteriaOperator {
		public UnaryOperatorType OperatorType;
		public CriteriaOperator Operand;
		public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand) {
			OperatorType = type;
			Operand = operand;
		}
		public override string ToString() {
			return OperatorType == UnaryOperatorType.Not ? "Not (" + ToString(Operand) + ")" : Wrap(Operand) + " Is Null";
		}
	}

	public class InOperator : CriteriaOperator {
		public CriteriaOperator LeftOperand;
		public readonly CriteriaOperatorCollection Operands = new CriteriaOperatorCollection();
		public InOperator(string propertyName, ICollection values) : this(new OperandProperty(propertyName), values) { }
		/// <summary>
		/// Items that are not criteria become values.
		/// </summary>
		public InOperator(CriteriaOperator leftOperand, ICollection values) {
			LeftOperand = leftOperand;
			foreach(object value in values)
				Operands.Add(value as CriteriaOperator ?? new OperandValue(value));
		}
		public override string ToString() {
			List<string> parts = new List<string>();
			foreach(CriteriaOperator op in Operands)
				parts.Add(Wrap(op));
			return Wrap(LeftOperand) + " In (" + string.Join(", ", parts.ToArray()) + ")";
		}
	}

	/// <summary>
	/// An aggregate over the rows of a collection property that match the condition; with no
	/// collection property it is a top-level aggregate over the rows of a group.
	/// </summary>
	public class AggregateOperand : CriteriaOperator {
		public OperandProperty CollectionProperty;
		public CriteriaOperator AggregatedExpression;
		public Aggregate AggregateType;
		public CriteriaOperator Condition;
		public AggregateOperand(string collectionProperty, string aggregatedExpression, Aggregate aggregateType, string condition)
			: this(collectionProperty == null ? null : new OperandProperty(collectionProperty), Parse(aggregatedExpression), aggregateType, Parse(condition)) { }
		public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator aggregatedExpression, Aggregate aggregateType, CriteriaOperator condition) {
			CollectionProperty = collectionProperty;
			AggregatedExpression = aggregatedExpression;
			AggregateType = aggregateType;
			Condition = condition;
		}
		public bool IsTopLevel { get { return ReferenceEquals(CollectionProperty, null); } }
		public AggregateOperand Sum(CriteriaOperator aggregatedExpression) {
			return new AggregateOperand(CollectionProperty, aggregatedExpression, Aggregate.Sum, Condition);
		}
		/// <summary>
		/// [Collection][condition].Sum(expression), or Sum(expression) at the top level.
		/// </summary>
		public override string ToString() {
			string call = AggregateType.ToString() + "(" + (ReferenceEquals(AggregatedExpression, null) ? "" : AggregatedExpression.ToString()) + ")";
			if(IsTopLevel) return call;
			return CollectionProperty.ToString() + (ReferenceEquals(Condition, null) ? "" : "[" + Condition.ToString() + "]") + "." + call;
		}
	}

	public interface IFilteredXtraBindingList : IBindingList {
		CriteriaOperator Filter { get; set; }
	}
}

namespace DevExpress.Data.Filtering.Exceptions {
	/// <summary>
	/// Thrown for criteria text that does not parse.
	/// </summary>
	public class CriteriaParserException : Exception {
		public CriteriaParserException(string message) : base(message) { }
	}
}
