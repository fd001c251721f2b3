/*
 * Declares a parameterless, void-returning callback type that passes no data to its handlers.
 */
namespace DevExpress.Xpo.Helpers {
	public delegate void HardResetDelegate();
}
