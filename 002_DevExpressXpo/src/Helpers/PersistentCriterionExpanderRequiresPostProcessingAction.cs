/*
 * Enumerates four actions with implicit values 0 to 3, None being zero and therefore the default.
 */
namespace DevExpress.Xpo.Helpers {
	public enum PersistentCriterionExpanderRequiresPostProcessingAction {
		None,
		WriteToConsole,
		ThrowException,
		WriteToLog,
	}
}
