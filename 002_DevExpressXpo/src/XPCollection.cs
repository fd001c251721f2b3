namespace DevExpress.Xpo {
	using System;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// The objects of a class that match the criteria, loaded from the session on first use.
	/// </summary>
	public class XPCollection : XPBaseCollection {
		public XPCollection(Session session, XPClassInfo objectClassInfo, CriteriaOperator criteria) {
			throw new NotImplementedException();
		}
		public bool SelectDeleted { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Count { get { throw new NotImplementedException(); } }
	}
}
