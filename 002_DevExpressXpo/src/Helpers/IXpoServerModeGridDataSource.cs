/*
 * Combines a filtered binding list with class-info and session access, adding fixed criteria,
 * reload and server-exception notification.
 */
namespace DevExpress.Xpo.Helpers {
	using DevExpress.Data;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Data.Filtering.Helpers;
	public interface IXpoServerModeGridDataSource : IFilteredXtraBindingList, IXPClassInfoAndSessionProvider {
		void SetFixedCriteria(CriteriaOperator fixedCriteria); 
		void Reload();
		event ServerExceptionThrownEventHandler ServerExceptionThrown;
	}
}
