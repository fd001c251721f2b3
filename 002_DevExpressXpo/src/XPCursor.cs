namespace DevExpress.Xpo {
	using System;
	using System.Collections;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// The objects of a class with the given keys, in the order of the keys.
	/// </summary>
	public class XPCursor : ICollection {
		public XPCursor(Session session, XPClassInfo classInfo, ICollection keys) {
			throw new NotImplementedException();
		}
		public int Count { get { throw new NotImplementedException(); } }
		public object SyncRoot { get { return this; } }
		public bool IsSynchronized { get { return false; } }
		public void CopyTo(Array array, int index) {
			throw new NotImplementedException();
		}
		public IEnumerator GetEnumerator() {
			throw new NotImplementedException();
		}
	}
}
