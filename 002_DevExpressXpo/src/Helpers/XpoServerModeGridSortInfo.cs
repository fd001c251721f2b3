namespace DevExpress.Xpo.Helpers {
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.DB;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// One sort column of a server-mode source; SubstituteKeyWithObjectClassInfo, when set, is the
	/// class whose keys the column holds. Equal when all three parts are.
	/// </summary>
	public sealed class XpoServerModeGridSortInfo {
		public readonly CriteriaOperator Expression;
		public readonly SortingDirection Direction;
		public readonly XPClassInfo SubstituteKeyWithObjectClassInfo;
		public XpoServerModeGridSortInfo(CriteriaOperator expression, SortingDirection direction, XPClassInfo substituteKeyWithObjectClassInfo) {
			this.Expression = expression;
			this.Direction = direction;
			this.SubstituteKeyWithObjectClassInfo = substituteKeyWithObjectClassInfo;
		}
		public override bool Equals(object obj) {
			XpoServerModeGridSortInfo other = obj as XpoServerModeGridSortInfo;
			return other != null && object.Equals(Expression, other.Expression) && Direction == other.Direction
				&& ReferenceEquals(SubstituteKeyWithObjectClassInfo, other.SubstituteKeyWithObjectClassInfo);
		}
		public override int GetHashCode() {
			return (ReferenceEquals(Expression, null) ? 0 : Expression.GetHashCode()) ^ Direction.GetHashCode();
		}
	}
}
