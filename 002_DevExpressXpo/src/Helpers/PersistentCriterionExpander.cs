namespace DevExpress.Xpo.Helpers {
	using System;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// Rewrites criteria over a class into criteria over its persistent members.
	/// </summary>
	public static class PersistentCriterionExpander {
		public static ExpandedCriteriaHolder Expand(IPersistentValueExtractor persistentValueExtractor, XPClassInfo classInfo, CriteriaOperator op) {
			throw new NotImplementedException();
		}
		public static ExpandedCriteriaHolder Expand(XPClassInfo classInfo, IPersistentValueExtractor persistentValueExtractor, CriteriaOperator op) {
			return Expand(persistentValueExtractor, classInfo, op);
		}
	}
}
