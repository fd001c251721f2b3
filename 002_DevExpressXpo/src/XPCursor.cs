namespace DevExpress.Xpo {
	using System;
	using System.Collections;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// The objects of a class with the given keys, in the order of the keys: those the session has
	/// not loaded yet are loaded in one query per IN chunk.
	/// </summary>
	public class XPCursor : ICollection {
		readonly ArrayList objects = new ArrayList();
		public XPCursor(Session session, XPClassInfo classInfo, ICollection keys) {
			ArrayList missing = new ArrayList();
			foreach(object key in keys)
				if(session.GetLoadedObjectByKey(classInfo, key) == null && !missing.Contains(key)) missing.Add(key);
			ArrayList loaded = new ArrayList();
			foreach(ICollection chunk in GetRangeHelper.GetInChunks(missing))
				loaded.AddRange(session.GetObjects(classInfo, new InOperator(classInfo.KeyProperty.Name, chunk), null, 0, false, false));
			foreach(object key in keys) {
				object theObject = session.GetLoadedObjectByKey(classInfo, key);
				if(theObject != null) objects.Add(theObject);
			}
			// Held until here, since a weak cache could drop them before the lookups above.
			GC.KeepAlive(loaded);
		}
		public int Count { get { return objects.Count; } }
		public object SyncRoot { get { return this; } }
		public bool IsSynchronized { get { return false; } }
		public void CopyTo(Array array, int index) {
			objects.CopyTo(array, index);
		}
		public IEnumerator GetEnumerator() {
			return objects.GetEnumerator();
		}
	}
}
