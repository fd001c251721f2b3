/*
 * Two options with explicit values 0 and 1, None being zero and default.
 */
namespace DevExpress.Xpo {
	public enum LockingOption {
		None = 0,
		Optimistic = 1,
	}
}
