/*
 * Order of one sort column; SelectSqlGenerator writes it as asc or desc.
 */
namespace DevExpress.Xpo.DB {
	public enum SortingDirection {
		Ascending,
		Descending,
	}
}
