/*
 * Per-session cache pairing a list of collections with a loaded-object cache, which is weak or
 * strong depending on the behavior given at construction. Clear empties both, while Compact only
 * acts on the object cache.
 */
namespace DevExpress.Xpo.Helpers {
	using System.Collections;
	using DevExpress.Xpo.Metadata;

	public sealed class SessionCache {
		public ObjectCache loadedObjects;
		public ArrayList collections = new ArrayList();
		public SessionCache(XPDictionary dictionary, CacheBehavior cacheBehavior) {
			// Any behavior other than Weak gets a strong cache.
			if (cacheBehavior == CacheBehavior.Weak) {
				loadedObjects = new WeakObjectCache(dictionary);
			} else {
				loadedObjects = new StrongObjectCache(dictionary);
			}
		}
		public void Clear() {
			collections.Clear();
			loadedObjects.Clear();
		}
		public void Compact() {
			loadedObjects.Compact();
		}
		public object GetLoadedObjectByKey(XPClassInfo ci, object key) {
			return loadedObjects.Get(ci, key);
		}
		public static SessionCache ExtractCache(Session session) {
			return session.Cache;
		}
	}
}
