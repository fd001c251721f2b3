namespace DevExpress.Xpo.Helpers {
	using DevExpress.Data.Filtering;
	/// <summary>
	/// Criteria expanded to persistent members; RequiresPostProcessing tells that part of them can't
	/// run in the store, and PostProcessingCause says why.
	/// </summary>
	public sealed class ExpandedCriteriaHolder {
		public readonly CriteriaOperator ExpandedCriteria;
		public readonly bool RequiresPostProcessing;
		public readonly string PostProcessingCause;
		public ExpandedCriteriaHolder(CriteriaOperator expandedCriteria, string postProcessingCause) {
			this.ExpandedCriteria = expandedCriteria;
			this.PostProcessingCause = postProcessingCause;
			this.RequiresPostProcessing = postProcessingCause != null;
		}
	}
}
