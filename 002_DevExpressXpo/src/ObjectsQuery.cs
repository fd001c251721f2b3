namespace DevExpress.Xpo {
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// One query for Session.GetObjects: the objects of a class that match the criteria.
	/// </summary>
	public class ObjectsQuery {
		public readonly XPClassInfo ClassInfo;
		public readonly CriteriaOperator Criteria;
		public readonly SortingCollection Sorting;
		public readonly int TopSelectedRecords;
		/// <summary>
		/// Null: the session's default, which skips deleted objects.
		/// </summary>
		public readonly bool? SelectDeleted;
		public readonly bool Force;
		public ObjectsQuery(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool? selectDeleted, bool force) {
			this.ClassInfo = classInfo;
			this.Criteria = criteria;
			this.Sorting = sorting;
			this.TopSelectedRecords = topSelectedRecords;
			this.SelectDeleted = selectDeleted;
			this.Force = force;
		}
	}
}
