/*
 * Four implicit values 0 to 3, giving before and after stages of add and remove.
 */
namespace DevExpress.Xpo {
	public enum XPCollectionChangedType {
		BeforeAdd,
		AfterAdd,
		BeforeRemove,
		AfterRemove,
	}
}
