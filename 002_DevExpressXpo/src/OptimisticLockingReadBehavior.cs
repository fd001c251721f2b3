/*
 * Five explicitly numbered options from 0 to 4, with Default as zero.
 */
namespace DevExpress.Xpo {
	public enum OptimisticLockingReadBehavior {
		Default = 0,
		Ignore = 1,
		ReloadObject = 2,
		Mixed = 3,
		ThrowException = 4,
	}
}
