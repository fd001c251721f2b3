using System;
namespace DevExpress.Xpo.Exceptions {
	/// <summary>
	/// A second object was offered to a cache under an id that a live object already holds.
	/// </summary>
	public class ObjectCacheException : Exception {
		public readonly object Id;
		public readonly object NewObject;
		public readonly object CachedObject;
		public ObjectCacheException(object id, object newObject, object cachedObject)
			: base(String.Format("The cache already holds another object with the id '{0}'.", id)) {
			this.Id = id;
			this.NewObject = newObject;
			this.CachedObject = cachedObject;
		}
	}
}
