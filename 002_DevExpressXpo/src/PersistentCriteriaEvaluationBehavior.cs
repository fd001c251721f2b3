/*
 * Two options; BeforeTransaction is zero, so it is the default value.
 */
namespace DevExpress.Xpo {
	public enum PersistentCriteriaEvaluationBehavior {
		BeforeTransaction = 0,
		InTransaction,
	}
}
