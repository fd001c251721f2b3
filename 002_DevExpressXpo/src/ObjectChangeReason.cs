/*
 * Change kinds; PropertyChanged is explicitly zero, and later members count up implicitly.
 */
namespace DevExpress.Xpo {
	public enum ObjectChangeReason {
		PropertyChanged = 0,
		Reset,
		Delete,
		EndEdit,
		CancelEdit,
		BeginEdit,
		BeforePropertyDescriptorChangeWithinBeginEdit,
	}
}
