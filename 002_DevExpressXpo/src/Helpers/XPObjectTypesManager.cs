/*
 * Keeps a per-session registry of XPObjectType records, keyed by class info and by Oid. The first
 * access loads every stored record under a lock. Later lookups by id or by class that miss the
 * registry go to the session, and an unknown class gets a new record saved through a separate
 * session on the same data layer.
 */
namespace DevExpress.Xpo.Helpers {
	using System;
	using System.Collections;
	using DevExpress.Xpo.Exceptions;
	using DevExpress.Xpo.DB.Exceptions;
	using DevExpress.Xpo.Metadata;
	using DevExpress.Data.Filtering;

	public sealed class XPObjectTypesManager {
		Session managedSession;
		Hashtable loadedTypes;
		Hashtable loadedTypesId;
		// Set once the registry is filled; until then a caller waits for the lock.
		volatile bool allTypesLoaded;
		public XPObjectTypesManager(Session session) {
			this.managedSession = session;
		}
		private Hashtable GetAllTypes() {
			if (allTypesLoaded) {
				return loadedTypes;
			} else {
				// Double-checked lock: the outer test skips locking once the registry is filled,
				// and the inner test stops a second thread from rebuilding it.
				lock (this) {
					if (loadedTypes == null) {
						loadedTypes = new Hashtable();
						loadedTypesId = new Hashtable();
						// The XPObjectType class's own record is built in memory and registered by
						// class info only.
						XPClassInfo typeCi = managedSession.GetClassInfo(typeof(XPObjectType));
						XPObjectType typeInfo = new XPObjectType(managedSession, typeCi.AssemblyName, typeCi.FullName);
						loadedTypes[typeInfo.TypeClassInfo] = typeInfo;
						try {
							ICollection objectTypes = managedSession.GetObjects(typeCi, null, null, 0, true, false);
							FillLoadedTypes(objectTypes);
						} catch (SchemaCorrectionNeededException) { }
						allTypesLoaded = true;
					}
					return loadedTypes;
				}
			}
		}
		private void FillLoadedTypes(ICollection objectTypesList) {
			// Resolves in passes: each pass registers the records whose type is valid and touches
			// their classes recursively, then the rest are retried; a pass resolving nothing ends
			// the loop, leaving those records out.
			ArrayList unresolved = new ArrayList(objectTypesList);
			ArrayList resolvedTypes = new ArrayList(objectTypesList.Count);
			for (; ; ) {
				bool gotSolution = false;
				// Walking backwards lets RemoveAt drop an item without shifting ones not yet
				// visited.
				for (int i = unresolved.Count - 1; i >= 0; i--) {
					XPObjectType obj = (XPObjectType)unresolved[i];
					if (obj.IsValidType) {
						loadedTypes[obj.TypeClassInfo] = obj;
						loadedTypesId[obj.Oid] = obj;
						resolvedTypes.Add(obj.TypeClassInfo);
						unresolved.RemoveAt(i);
						gotSolution = true;
					}
				}
				if (!gotSolution) {
					return;
				} else {
					Hashtable visited = new Hashtable();
					foreach (XPClassInfo ci in resolvedTypes) {
						ci.TouchRecursive(visited);
					}
					resolvedTypes.Clear();
				}
			}
		}
		public void EnsureIsTypedObjectValid() {
			GetAllTypes();
		}
		public Hashtable AllTypes {
			get {
				return GetAllTypes();
			}
		}
		public XPObjectType GetObjectType(int id) {
			GetAllTypes();
			XPObjectType loadedType;
			// Ids missing from the registry are fetched by key; a missing or invalid record throws
			// TypeNotFoundException.
			loadedType = (XPObjectType)loadedTypesId[id];
			if (loadedType != null) {
				return loadedType;
			} else {
				lock (this) {
					loadedType = (XPObjectType)managedSession.GetObjectByKey(managedSession.Dictionary.GetClassInfo(typeof(XPObjectType)), id);
					if (loadedType != null && loadedType.IsValidType) {
						loadedTypes[loadedType.TypeClassInfo] = loadedType;
						loadedTypesId[loadedType.Oid] = loadedType;
						return loadedType;
					}
					else {
						throw new TypeNotFoundException(id);
					}
				}
			}
		}
		public XPObjectType GetObjectType(XPClassInfo objectType) {
			XPObjectType type = (XPObjectType)GetAllTypes()[objectType];
			if (type == null) {
				lock (this) {
					type = (XPObjectType)managedSession.FindObject(typeof(XPObjectType), CriteriaOperator.And(new BinaryOperator("TypeName", objectType.FullName), new BinaryOperator("AssemblyName", objectType.AssemblyName)));
					if (type == null) {
						// No stored record exists, so a worker session on the same data layer
						// saves a new one, which is then cached here under its Oid.
						type = new XPObjectType(managedSession, objectType.AssemblyName, objectType.FullName);
						objectType.GetRefTypes();
						using (Session worker = new Session(managedSession.DataLayer)) {
							worker.Save(type);
						}
						managedSession.Cache.loadedObjects.Add(type, type.Oid);
					}
					// A thread that missed the class while another registered it finds that record and sets it again.
					loadedTypes[objectType] = type;
				}
			}
			return type;
		}
	}
}
