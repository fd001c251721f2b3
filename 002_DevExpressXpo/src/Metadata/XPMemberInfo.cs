namespace DevExpress.Xpo.Metadata {
	using System;
	/// <summary>
	/// The metadata of one member of a class.
	/// </summary>
	public class XPMemberInfo {
		public string Name { get { throw new NotImplementedException(); } }
		public XPClassInfo Owner { get { throw new NotImplementedException(); } }
		/// <summary>
		/// The persistent class a reference member points to; null for other members.
		/// </summary>
		public XPClassInfo ReferenceType { get { throw new NotImplementedException(); } }
		public bool IsDelayed { get { throw new NotImplementedException(); } }
		public object GetValue(object theObject) {
			throw new NotImplementedException();
		}
		public void SetValue(object theObject, object value) {
			throw new NotImplementedException();
		}
		public Attribute GetAttributeInfo(Type attributeType) {
			throw new NotImplementedException();
		}
	}
}
