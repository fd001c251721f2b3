/*
 * Two options with explicit values 0 and 1; ParentTable is zero, hence default.
 */
namespace DevExpress.Xpo {
	public enum MapInheritanceType {
		ParentTable = 0,
		OwnTable = 1,
	}
}
