namespace DevExpress.Xpo.Metadata {
	using System;
	/// <summary>
	/// The metadata of the persistent classes, one XPClassInfo per class.
	/// </summary>
	public class XPDictionary {
		public XPClassInfo GetClassInfo(Type classType) {
			throw new NotImplementedException();
		}
		public XPClassInfo GetClassInfo(object theObject) {
			throw new NotImplementedException();
		}
	}
}
