namespace DevExpress.Xpo.Helpers {
	using System;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Generators;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// Rewrites criteria over a class into criteria over its persistent members.
	/// </summary>
	public static class PersistentCriterionExpander {
		/// <summary>
		/// Criteria over persistent members come back as they are, with persistent objects as their
		/// keys; one that names anything else comes back with the cause the store can't run it.
		/// </summary>
		public static ExpandedCriteriaHolder Expand(IPersistentValueExtractor persistentValueExtractor, XPClassInfo classInfo, CriteriaOperator op) {
			string cause = null;
			CriteriaOperator expanded = StatementGenerator.Rewrite(op, leaf => {
				OperandValue value = leaf as OperandValue;
				if(!ReferenceEquals(value, null)) return new OperandValue(persistentValueExtractor.ExtractPersistentValue(value.Value));
				OperandProperty property = leaf as OperandProperty ?? ((AggregateOperand)leaf).CollectionProperty;
				cause = cause ?? GetNonPersistentCause(classInfo, property.PropertyName);
				return leaf;
			});
			return new ExpandedCriteriaHolder(expanded, cause);
		}
		public static ExpandedCriteriaHolder Expand(XPClassInfo classInfo, IPersistentValueExtractor persistentValueExtractor, CriteriaOperator op) {
			return Expand(persistentValueExtractor, classInfo, op);
		}
		/// <summary>
		/// Null when every member of the path is persistent ("!" ends a reference's key).
		/// </summary>
		static string GetNonPersistentCause(XPClassInfo classInfo, string path) {
			XPClassInfo current = classInfo;
			foreach(string name in path.TrimEnd('!').Split('.')) {
				XPMemberInfo member = current == null ? null : current.GetMember(name);
				if(member == null || !member.IsPersistent)
					return String.Format("'{0}' is not a persistent member of '{1}'", name, current == null ? classInfo.FullName : current.FullName);
				current = member.ReferenceType;
			}
			return null;
		}
	}
}
