/*
 * None is explicitly zero, so an unset value equals None; the others follow as 1 and 2.
 */
namespace DevExpress.Xpo {
	public enum SortDirection {
		None = 0,
		Ascending,
		Descending,
	}
}
