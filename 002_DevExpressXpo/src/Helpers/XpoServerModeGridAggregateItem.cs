/*
 * Holds an aggregate's expression, type and key, read-only after construction and compared by
 * value, so equal items can be found in lists or used as dictionary keys.
 */
namespace DevExpress.Xpo.Helpers {
	using DevExpress.Data.Filtering;
	/// <summary>
	/// One summary of a server-mode source, stored under Key. Equal when all three parts are.
	/// </summary>
	public sealed class XpoServerModeGridAggregateItem {
		public readonly CriteriaOperator Expression;
		public readonly Aggregate AggregateType;
		public readonly object Key;
		public XpoServerModeGridAggregateItem(CriteriaOperator expression, Aggregate aggregateType, object key) {
			this.Expression = expression;
			this.AggregateType = aggregateType;
			this.Key = key;
		}
		public override bool Equals(object obj) {
			XpoServerModeGridAggregateItem other = obj as XpoServerModeGridAggregateItem;
			return other != null && object.Equals(Expression, other.Expression) && AggregateType == other.AggregateType
				&& object.Equals(Key, other.Key);
		}
		public override int GetHashCode() {
			// Key is left out of the hash, which Equals allows because equal items always share
			// Expression and AggregateType; items that differ only in Key get the same hash.
			return (ReferenceEquals(Expression, null) ? 0 : Expression.GetHashCode()) ^ AggregateType.GetHashCode();
		}
	}
}
