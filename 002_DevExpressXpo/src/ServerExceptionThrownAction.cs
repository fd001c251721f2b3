/*
 * Two options with implicit values; Skip is zero, so it is the default.
 */
namespace DevExpress.Xpo {
	public enum ServerExceptionThrownAction {
		Skip,
		Rethrow,
	}
}
