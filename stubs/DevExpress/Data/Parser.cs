// Stand-in for the outside criteria language: reads criteria text back into operators.
using System;
using System.IO;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Helpers {
	/// <summary>
	/// Recursive descent over the lexer's tokens, loosest first: Or, And, Not, comparisons, + and -,
	/// * and /, then single terms.
	/// </summary>
	class CriteriaParser {
		readonly CriteriaLexer lexer;
		bool more;
		public CriteriaParser(string text) {
			lexer = new CriteriaLexer(new StringReader(text));
			more = lexer.Advance();
		}
		public CriteriaOperator Parse() {
			CriteriaOperator result = ParseOr();
			if(more) throw Error();
			return result;
		}
		CriteriaParserException Error() {
			return new CriteriaParserException(more ? "Unexpected token " + (lexer.CurrentValue ?? (char)lexer.CurrentToken) : "Unexpected end of text");
		}
		void Next() {
			more = lexer.Advance();
		}
		bool IsWord(string word) {
			return more && lexer.CurrentToken == CriteriaLexer.Identifier && string.Equals((string)lexer.CurrentValue, word, StringComparison.OrdinalIgnoreCase);
		}
		bool Take(int token) {
			if(!more || lexer.CurrentToken != token) return false;
			Next();
			return true;
		}
		void Expect(int token) {
			if(!Take(token)) throw Error();
		}
		CriteriaOperator ParseGroup(GroupOperatorType type, string word, Func<CriteriaOperator> operand) {
			CriteriaOperator first = operand();
			if(!IsWord(word)) return first;
			GroupOperator group = new GroupOperator(type, first);
			while(IsWord(word)) {
				Next();
				group.Operands.Add(operand());
			}
			return group;
		}
		CriteriaOperator ParseOr() {
			return ParseGroup(GroupOperatorType.Or, "Or", ParseAnd);
		}
		CriteriaOperator ParseAnd() {
			return ParseGroup(GroupOperatorType.And, "And", ParseNot);
		}
		CriteriaOperator ParseNot() {
			if(!IsWord("Not")) return ParseComparison();
			Next();
			return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
		}
		CriteriaOperator ParseComparison() {
			CriteriaOperator left = ParseAdditive();
			if(!more) return left;
			BinaryOperatorType type;
			switch(lexer.CurrentToken) {
				case '=': type = BinaryOperatorType.Equal; break;
				case CriteriaLexer.NotEqual: type = BinaryOperatorType.NotEqual; break;
				case '>': type = BinaryOperatorType.Greater; break;
				case CriteriaLexer.GreaterOrEqual: type = BinaryOperatorType.GreaterOrEqual; break;
				case '<': type = BinaryOperatorType.Less; break;
				case CriteriaLexer.LessOrEqual: type = BinaryOperatorType.LessOrEqual; break;
				default:
					if(IsWord("Like")) {
						type = BinaryOperatorType.Like;
						break;
					}
					if(IsWord("Is")) {
						Next();
						bool negated = IsWord("Not");
						if(negated) Next();
						if(!more || lexer.CurrentToken != CriteriaLexer.Value || ((OperandValue)lexer.CurrentValue).Value != null) throw Error();
						Next();
						return negated ? left.IsNotNull() : left.IsNull();
					}
					if(IsWord("In")) {
						Next();
						Expect('(');
						CriteriaOperatorCollection values = new CriteriaOperatorCollection();
						do values.Add(ParseOr()); while(Take(','));
						Expect(')');
						return new InOperator(left, values);
					}
					return left;
			}
			Next();
			return new BinaryOperator(left, ParseAdditive(), type);
		}
		CriteriaOperator ParseAdditive() {
			CriteriaOperator left = ParseMultiplicative();
			while(more && (lexer.CurrentToken == '+' || lexer.CurrentToken == '-')) {
				BinaryOperatorType type = lexer.CurrentToken == '+' ? BinaryOperatorType.Plus : BinaryOperatorType.Minus;
				Next();
				left = new BinaryOperator(left, ParseMultiplicative(), type);
			}
			return left;
		}
		CriteriaOperator ParseMultiplicative() {
			CriteriaOperator left = ParseTerm();
			while(more && (lexer.CurrentToken == '*' || lexer.CurrentToken == '/')) {
				BinaryOperatorType type = lexer.CurrentToken == '*' ? BinaryOperatorType.Multiply : BinaryOperatorType.Divide;
				Next();
				left = new BinaryOperator(left, ParseTerm(), type);
			}
			return left;
		}
		CriteriaOperator ParseTerm() {
			if(!more) throw Error();
			object value = lexer.CurrentValue;
			switch(lexer.CurrentToken) {
				case '(':
					Next();
					CriteriaOperator inner = ParseOr();
					Expect(')');
					return inner;
				case '-':
					Next();
					OperandValue number = ParseTerm() as OperandValue;
					if(ReferenceEquals(number, null) || !(number.Value is IConvertible) || number.Value is string) throw Error();
					return new OperandValue(Negate(number.Value));
				case CriteriaLexer.Value:
					Next();
					return (OperandValue)value;
				case CriteriaLexer.Property:
					Next();
					return ParseCollectionAggregate((OperandProperty)value);
				case CriteriaLexer.Identifier:
					Next();
					return ParseAggregateCall(null, null, (string)value);
				default:
					throw Error();
			}
		}
		static object Negate(object value) {
			if(value is int) return -(int)value;
			if(value is long) return -(long)value;
			if(value is decimal) return -(decimal)value;
			return -Convert.ToDouble(value);
		}
		/// <summary>
		/// A property alone, or [Collection][condition].Aggregate(expression).
		/// </summary>
		CriteriaOperator ParseCollectionAggregate(OperandProperty collection) {
			CriteriaOperator condition = null;
			if(Take('[')) {
				condition = ParseOr();
				Expect(']');
			} else if(!more || lexer.CurrentToken != '.') {
				return collection;
			}
			Expect('.');
			if(!more || lexer.CurrentToken != CriteriaLexer.Identifier) throw Error();
			string name = (string)lexer.CurrentValue;
			Next();
			return ParseAggregateCall(collection, condition, name);
		}
		CriteriaOperator ParseAggregateCall(OperandProperty collection, CriteriaOperator condition, string name) {
			Aggregate type;
			// Only aggregate names are accepted in this stub, so a function call such as
			// Upper([Name]) or Iif(...) throws here, unlike DevExpress, which parses such calls
			// into a FunctionOperator.
			if(!Enum.TryParse(name, true, out type) || !Enum.IsDefined(typeof(Aggregate), type)) throw new CriteriaParserException("Unknown function " + name);
			Expect('(');
			CriteriaOperator expression = more && lexer.CurrentToken == ')' ? null : ParseOr();
			Expect(')');
			return new AggregateOperand(collection, expression, type, condition);
		}
	}
}
