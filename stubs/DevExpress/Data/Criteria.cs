// Stand-in for the outside criteria language (DevExpress.Data.Filtering): the operator classes that
// build filter expressions, written from what this program's callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Data.Filtering {
	public enum BinaryOperatorType { Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Like, Plus, Minus, Multiply, Divide }
	public enum GroupOperatorType { And, Or }
	public enum UnaryOperatorType { Not, IsNull }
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
		public static CriteriaOperator Parse(string text) {
			if(string.IsNullOrEmpty(text)) return null;
			throw new NotImplementedException();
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
		public override string ToString() { throw new NotImplementedException(); }
	}

	public class OperandValue : CriteriaOperator {
		public object Value;
		public OperandValue() { }
		public OperandValue(object value) { Value = value; }
		public override string ToString() { throw new NotImplementedException(); }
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
		public override string ToString() { throw new NotImplementedException(); }
	}

	public class GroupOperator : CriteriaOperator {
		public GroupOperatorType OperatorType;
		public readonly CriteriaOperatorCollection Operands = new CriteriaOperatorCollection();
		public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands) {
			OperatorType = type;
			Operands.AddRange(operands);
		}
		public override string ToString() { throw new NotImplementedException(); }
	}

	public class UnaryOperator : CriteriaOperator {
		public UnaryOperatorType OperatorType;
		public CriteriaOperator Operand;
		public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand) {
			OperatorType = type;
			Operand = operand;
		}
		public override string ToString() { throw new NotImplementedException(); }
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
		public override string ToString() { throw new NotImplementedException(); }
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
		public override string ToString() { throw new NotImplementedException(); }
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
