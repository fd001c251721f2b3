namespace DevExpress.Xpo {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	using DevExpress.Xpo.Metadata.Helpers;
	/// <summary>
	/// Loads, saves and deletes persistent objects through a data layer, keeping one instance per
	/// key in its cache.
	/// </summary>
	public class Session : Component, IPersistentValueExtractor {
		protected XPDictionary dict;
		readonly IDataLayer dataLayer;
		public Session() : this(XpoDefault.DataLayer) { }
		public Session(IDataLayer layer) {
			this.dataLayer = layer;
		}
		public static Session DefaultSession { get { throw new NotImplementedException(); } }
		protected XPDictionary CreateDesignTimeDictionary(ISite site) {
			throw new NotImplementedException();
		}
		public virtual XPDictionary Dictionary { get { throw new NotImplementedException(); } }
		public IDataLayer DataLayer { get { return dataLayer; } }
		public SessionCache Cache { get { throw new NotImplementedException(); } }
		public XPClassInfo GetClassInfo(Type classType) {
			throw new NotImplementedException();
		}
		public XPClassInfo GetClassInfo(object theObject) {
			throw new NotImplementedException();
		}
		public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force) {
			throw new NotImplementedException();
		}
		public ICollection[] GetObjects(params ObjectsQuery[] queries) {
			throw new NotImplementedException();
		}
		public object GetObjectByKey(XPClassInfo classInfo, object id) {
			throw new NotImplementedException();
		}
		public object GetLoadedObjectByKey(XPClassInfo classInfo, object id) {
			throw new NotImplementedException();
		}
		public object FindObject(Type classType, CriteriaOperator criteria) {
			throw new NotImplementedException();
		}
		public void Save(object theObject) {
			throw new NotImplementedException();
		}
		public void Delete(object theObject) {
			throw new NotImplementedException();
		}
		public void PurgeDeletedObjects() {
			throw new NotImplementedException();
		}
		public bool IsNewObject(object theObject) {
			throw new NotImplementedException();
		}
		public object GetKeyValue(object theObject) {
			throw new NotImplementedException();
		}
		public XPObjectType GetObjectType(object theObject) {
			throw new NotImplementedException();
		}
		public IDictionary LoadDelayedProperties(IList objects, XPMemberInfo property) {
			throw new NotImplementedException();
		}
		public object[] LoadDelayedProperties(object theObject, MemberPathCollection props) {
			throw new NotImplementedException();
		}
		public IList SelectData(XPClassInfo classInfo, CriteriaOperatorCollection properties, CriteriaOperator criteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			return SelectData(classInfo, properties, criteria, null, null, selectDeleted, topSelectedRecords, sorting);
		}
		public IList SelectData(XPClassInfo classInfo, CriteriaOperatorCollection properties, CriteriaOperator criteria, CriteriaOperatorCollection groupProperties, CriteriaOperator groupCriteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			throw new NotImplementedException();
		}
		public object ExtractPersistentValue(object criterionValue) {
			throw new NotImplementedException();
		}
	}
}
