namespace DevExpress.Xpo.Metadata {
	using System;
	using System.Collections;
	/// <summary>
	/// The metadata of one class: its members, its key and the table it is stored in.
	/// </summary>
	public class XPClassInfo {
		public Type ClassType { get { throw new NotImplementedException(); } }
		public string FullName { get { throw new NotImplementedException(); } }
		public string AssemblyName { get { throw new NotImplementedException(); } }
		public XPMemberInfo KeyProperty { get { throw new NotImplementedException(); } }
		/// <summary>
		/// The class that declares the key: classes sharing it share one id space in the cache.
		/// </summary>
		public XPClassInfo IdClass { get { throw new NotImplementedException(); } }
		public ICollection PersistentProperties { get { throw new NotImplementedException(); } }
		public object GetId(object theObject) {
			throw new NotImplementedException();
		}
		public XPMemberInfo GetMember(string memberName) {
			throw new NotImplementedException();
		}
		public void TouchRecursive(Hashtable visited) {
			throw new NotImplementedException();
		}
		public XPClassInfo[] GetRefTypes() {
			throw new NotImplementedException();
		}
		public void CheckAbstractReference() {
			throw new NotImplementedException();
		}
	}
}
