/*
 * These caches map each object id to its loaded object, with one id table per IdClass. The weak
 * cache stores ObjectRecord wrappers, so objects that nothing else references can be collected.
 * Their dead entries are purged only after a garbage collection has run: a CompactObj left with no
 * reference gets finalized and sets a shared flag. The strong cache keeps direct references. Both
 * caches reject adding a second object under an id that is still held.
 */
using System;
using System.Collections;
using DevExpress.Xpo.Exceptions;
using System.Collections.Specialized;
using DevExpress.Xpo.Metadata;
namespace DevExpress.Xpo.Helpers {

	/// <summary>
	/// Lookups hash the key normally but match by reference identity. Any ObjectRecord is first
	/// unwrapped to its Object, so a record and its raw object match each other.
	/// </summary>
	sealed class ObjectHashTable : Hashtable {
		public ObjectHashTable() : this(0) { }
		public ObjectHashTable(int size) : base(size, 0.9f) { }
		protected override int GetHash(object key){
			return key.GetHashCode();
		}
		protected override bool KeyEquals(object item, object key){
			ObjectRecord recItem = key as ObjectRecord;
			if(recItem != null) key = recItem.Object;
			recItem = item as ObjectRecord;
			if(recItem != null) item = recItem.Object;
			return ReferenceEquals(item, key);
		}
	}

	/// <summary>
	/// A sentinel object. Its constructor clears the flag. When a garbage collection finalizes an
	/// unreferenced instance, the finalizer sets the flag, which signals that compaction may now
	/// find dead entries.
	/// </summary>
	public class CompactObj {
		NeedCompact needCompact;
		public CompactObj(NeedCompact needCompact) {
			this.needCompact = needCompact;
			needCompact.Compact = false;
		}
		~CompactObj() {
			needCompact.Compact = true;
		}
		public class NeedCompact {
			public bool Compact;
		}
	}
	public abstract class ObjectCache {
		XPDictionary dictionary;
		protected IDictionary classes = new HybridDictionary();
		public abstract object Get(IDictionary objects, object id);
		public abstract void Add(IDictionary objects, object theObject, object id);
		public abstract void Clear();
		public ObjectCache(XPDictionary dictionary) {
			this.dictionary = dictionary;
		}
		protected XPDictionary Dictionary { get { return dictionary; } }
		public IDictionary GetObjects(XPClassInfo classInfo){
			// Tables are created on first request and keyed by IdClass, so every class sharing
			// that IdClass shares one id table.
			Hashtable objects = (Hashtable)classes[classInfo.IdClass];
			if(objects == null) {
				objects = new Hashtable();
				classes[classInfo.IdClass] = objects;
			}
			return objects;
		}
		public object Get(XPClassInfo objectClass, object id) {
			if(id == null)
				return null;
			return Get(GetObjects(objectClass), id);
		}
		public void Add(object theObject, object id) {
			Add(GetObjects(Dictionary.GetClassInfo(theObject)), theObject, id);
		}
		public void Remove(object theObject) {
			if(theObject == null) {
				return;
			}
			XPClassInfo theClass = Dictionary.GetClassInfo(theObject);
			IDictionary objects = GetObjects(theClass);
			// The entry is found by the object's current id, as read from its class info.
			objects.Remove(theClass.GetId(theObject));
		}
		public virtual void Compact() { }
	}
	public class WeakObjectCache : ObjectCache {
		int count;
		public override object Get(IDictionary objects, object id) {
			ObjectRecord rec = (ObjectRecord)objects[id];			
			if (rec == null) {
				return null;
			}
			return rec.Object;
		}
		CompactObj.NeedCompact needCompact = new CompactObj.NeedCompact();
		public WeakObjectCache(XPDictionary dictionary) : base(dictionary) {
			// The instance is deliberately kept unreferenced, so its finalizer runs on some later
			// garbage collection.
			new CompactObj(needCompact);
		}

		public override void Add(IDictionary objects, object theObject, object id) {
			ObjectRecord objWeakRef = (ObjectRecord)objects[id];			
			// A new id is added and counted. An id whose record is still alive throws
			// ObjectCacheException. A dead record is replaced in place without changing count,
			// because that entry was already counted.
			if(objWeakRef == null) {
				objWeakRef = ObjectRecord.GetObjectRecord(theObject);
				objects.Add(id, objWeakRef); 
				PerformanceCounters.ObjectsInCache.Increment();
				PerformanceCounters.ObjectsInCacheAdded.Increment();
				count ++;
				return ;
			}
			if(objWeakRef.IsAlive) {
				throw new ObjectCacheException(id, theObject, objWeakRef.Object);
			}
			objWeakRef = ObjectRecord.GetObjectRecord(theObject);
			objects[id] = objWeakRef; 
		}
		void CompactCache() {
			int removed = 0;
			foreach(IDictionary objects in classes.Values) {
				// The snapshot copy lets entries be removed while looping; removing from the table
				// being enumerated would invalidate the enumerator.
				foreach(DictionaryEntry entry in new ArrayList(objects)) {
					if(!((ObjectRecord)entry.Value).IsAlive) {
						objects.Remove(entry.Key);
						++ removed;
					}
				}
			}
			ObjectRecord.Compact();
			// Re-arms the sentinel, so the next purge waits for another collection.
			new CompactObj(needCompact);
			count -= removed;
			PerformanceCounters.ObjectsInCache.Decrement(removed);
			PerformanceCounters.ObjectsInCacheRemoved.Increment(removed);
		}
		
		public override void Compact() {
			if(needCompact.Compact) {
				CompactCache();
			}
		}
		public override void Clear() {
			foreach(IDictionary cache in classes.Values) {
				foreach(ObjectRecord objWeakRef in cache.Values) {
					IDisposable disposable = objWeakRef.Object as IDisposable;
					if(disposable != null) disposable.Dispose();
				}
				cache.Clear();
			}
			classes.Clear();
			ObjectRecord.Compact();
			// count holds the entries added and not yet purged, so the counters drop by exactly
			// that number.
			PerformanceCounters.ObjectsInCache.Decrement(count);
			PerformanceCounters.ObjectsInCacheRemoved.Increment(count);
			count = 0;
		}
		/// <summary>
		/// A cache that is dropped without Clear still removes its entries from the counters.
		/// </summary>
		~WeakObjectCache() {
			PerformanceCounters.ObjectsInCache.Decrement(count);
			PerformanceCounters.ObjectsInCacheRemoved.Increment(count);
		}
	}
	public class StrongObjectCache : ObjectCache {
		public StrongObjectCache(XPDictionary dictionary) : base(dictionary) { }
		public override object Get(IDictionary objects, object id) {
			return objects[id];
		}
		public override void Add(IDictionary objects, object theObject, object id) {
			// An id whose stored value is null counts as free; any other value throws.
			if(objects[id] == null) {
				objects.Add(id, theObject);
			} else {
				throw new ObjectCacheException(id, theObject, objects[id]);
			}
		}
		public override void Clear() {
			foreach(IDictionary cache in classes.Values){
				foreach(object o in cache.Values){
					IDisposable disposable = o as IDisposable;
					if(disposable != null) disposable.Dispose();
				}
				cache.Clear();
			}
			classes.Clear();
			ObjectRecord.Compact();
		}
	}
}
