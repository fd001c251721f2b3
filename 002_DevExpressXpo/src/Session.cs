namespace DevExpress.Xpo {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Reflection;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.DB;
	using DevExpress.Xpo.Generators;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	using DevExpress.Xpo.Metadata.Helpers;
	/// <summary>
	/// Loads, saves and deletes persistent objects through a data layer, keeping one instance per
	/// key in its cache. A plain session writes each change to the store at once.
	/// </summary>
	public class Session : Component, IPersistentValueExtractor {
		static Session defaultSession;
		static readonly object defaultSessionLock = new object();
		static readonly Random gcRecordValues = new Random();
		protected XPDictionary dict;
		readonly IDataLayer dataLayer;
		SessionCache cache;
		XPObjectTypesManager objectTypes;
		/// <summary>
		/// A session over XpoDefault.DataLayer.
		/// </summary>
		public Session() : this(null) { }
		public Session(IDataLayer layer) {
			this.dataLayer = layer;
		}
		/// <summary>
		/// The session of objects made without one.
		/// </summary>
		public static Session DefaultSession {
			get {
				lock(defaultSessionLock) {
					if(defaultSession == null) defaultSession = new DefaultSession(null);
					return defaultSession;
				}
			}
		}
		protected XPDictionary CreateDesignTimeDictionary(ISite site) {
			return new XPDictionary();
		}
		public virtual XPDictionary Dictionary {
			get {
				if(dict == null) dict = new XPDictionary();
				return dict;
			}
		}
		public IDataLayer DataLayer { get { return dataLayer ?? XpoDefault.DataLayer; } }
		IDataLayer Layer {
			get {
				IDataLayer layer = DataLayer;
				if(layer == null) throw new InvalidOperationException("The session has no data layer: pass one or set XpoDefault.DataLayer.");
				return layer;
			}
		}
		public SessionCache Cache {
			get {
				if(cache == null) cache = new SessionCache(Dictionary, CacheBehavior.Default);
				return cache;
			}
		}
		public XPClassInfo GetClassInfo(Type classType) {
			return Dictionary.GetClassInfo(classType);
		}
		public XPClassInfo GetClassInfo(object theObject) {
			return Dictionary.GetClassInfo(theObject);
		}
		void UpdateSchema(XPClassInfo classInfo) {
			Layer.UpdateSchema(false, StatementGenerator.GetTable(classInfo));
		}
		/// <summary>
		/// Loaded objects already in the cache are kept as they are unless force.
		/// </summary>
		public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force) {
			ArrayList result = new ArrayList();
			List<XPMemberInfo> members = StatementGenerator.GetLoadedMembers(classInfo);
			foreach(object[] row in SelectData(classInfo, StatementGenerator.GetOperands(members), criteria, selectDeleted, topSelectedRecords, sorting)) {
				object id = FromStoreValue(classInfo.KeyProperty, row[0]);
				object theObject = Cache.GetLoadedObjectByKey(classInfo, id);
				if(theObject == null || force) {
					if(theObject == null) {
						theObject = CreateObject(classInfo);
						classInfo.KeyProperty.SetValue(theObject, id);
						// Cached before its references load, so a reference back to it finds it.
						Cache.loadedObjects.Add(theObject, id);
					}
					for(int i = 1; i < members.Count; i++) {
						if(members[i].IsDelayed) XPDelayedProperty.Init(this, theObject, members[i], FromStoreValue(members[i].ReferenceType.KeyProperty, row[i]));
						else members[i].SetValue(theObject, FromStoreValue(members[i], row[i]));
					}
					foreach(XPMemberInfo member in classInfo.PersistentProperties)
						if(member.IsDelayed && member.ReferenceType == null) XPDelayedProperty.Init(this, theObject, member, null);
					SetUnchanged(theObject);
				}
				result.Add(theObject);
			}
			return result;
		}
		/// <summary>
		/// A new object of the class in this session, made through its (Session) constructor.
		/// </summary>
		internal object CreateObject(XPClassInfo classInfo) {
			return Activator.CreateInstance(classInfo.ClassType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
		}
		public ICollection[] GetObjects(params ObjectsQuery[] queries) {
			ICollection[] result = new ICollection[queries.Length];
			for(int i = 0; i < queries.Length; i++) {
				ObjectsQuery query = queries[i];
				result[i] = GetObjects(query.ClassInfo, query.Criteria, query.Sorting, query.TopSelectedRecords, query.SelectDeleted ?? false, query.Force);
			}
			return result;
		}
		/// <summary>
		/// A column's value as the member holds it: a key becomes the object it names.
		/// </summary>
		object FromStoreValue(XPMemberInfo member, object value) {
			if(value == null) return null;
			if(member.ReferenceType != null) return GetObjectByKey(member.ReferenceType, FromStoreValue(member.ReferenceType.KeyProperty, value));
			Type type = Nullable.GetUnderlyingType(member.MemberType) ?? member.MemberType;
			if(type.IsInstanceOfType(value)) return value;
			if(type.IsEnum) return Enum.ToObject(type, value);
			if(type == typeof(Guid)) return new Guid(value.ToString());
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		static void SetUnchanged(object theObject) {
			XPBaseObject persistent = theObject as XPBaseObject;
			if(persistent != null) persistent.IsChanged = false;
		}
		/// <summary>
		/// The object with this key, from the cache or else from the store; null when there is none.
		/// </summary>
		public object GetObjectByKey(XPClassInfo classInfo, object id) {
			if(id == null) return null;
			object result = GetLoadedObjectByKey(classInfo, id);
			if(result != null) return result;
			foreach(object theObject in GetObjects(classInfo, new BinaryOperator(classInfo.KeyProperty.Name, id), null, 1, false, false))
				return theObject;
			return null;
		}
		public object GetLoadedObjectByKey(XPClassInfo classInfo, object id) {
			return Cache.GetLoadedObjectByKey(classInfo, id);
		}
		public object FindObject(Type classType, CriteriaOperator criteria) {
			foreach(object theObject in GetObjects(GetClassInfo(classType), criteria, null, 1, false, false))
				return theObject;
			return null;
		}
		/// <summary>
		/// Inserts a new object, made by any session, and updates a loaded one. New objects it refers
		/// to are saved first, so its row can hold their keys.
		/// </summary>
		public void Save(object theObject) {
			XPClassInfo classInfo = GetClassInfo(theObject);
			UpdateSchema(classInfo);
			foreach(XPMemberInfo member in classInfo.PersistentProperties) {
				object target = member.ReferenceType == null || XPDelayedProperty.IsUnloaded(theObject, member) ? null : member.GetValue(theObject);
				if(target != null && IsNewObject(target)) Save(target);
			}
			if(IsNewObject(theObject)) {
				XPMemberInfo key = classInfo.KeyProperty;
				if(key.IsAutoGenerate && key.MemberType == typeof(Guid) && Guid.Empty.Equals(key.GetValue(theObject)))
					key.SetValue(theObject, Guid.NewGuid());
				InsertStatement insert = StatementGenerator.Insert(classInfo, this, theObject);
				ModificationResult result = Layer.ModifyData(insert);
				if(insert.IdentityColumn != null)
					key.SetValue(theObject, FromStoreValue(key, result.Identities[0]));
				Cache.loadedObjects.Add(theObject, classInfo.GetId(theObject));
				foreach(XPMemberInfo member in classInfo.PersistentProperties)
					if(member.IsDelayed) XPDelayedProperty.SetOwner(this, theObject, member);
			} else {
				Layer.ModifyData(StatementGenerator.Update(classInfo, this, theObject));
			}
			SetUnchanged(theObject);
		}
		/// <summary>
		/// Under deferred deletion the row is marked through GCRecord and kept; otherwise it is
		/// removed, and the object leaves the cache. Then the session's collections are told.
		/// </summary>
		public void Delete(object theObject) {
			XPClassInfo classInfo = GetClassInfo(theObject);
			XPMemberInfo gcRecord = classInfo.GCRecordMember;
			bool stored = !IsNewObject(theObject);
			if(gcRecord != null) {
				lock(gcRecordValues) gcRecord.SetValue(theObject, gcRecordValues.Next(1, int.MaxValue));
				if(stored) Save(theObject);
			} else {
				if(stored) {
					UpdateSchema(classInfo);
					Layer.ModifyData(StatementGenerator.Delete(classInfo, this, new BinaryOperator(classInfo.KeyProperty.Name, classInfo.GetId(theObject))));
				}
				Cache.loadedObjects.Remove(theObject);
			}
			ObjectChangeEventArgs args = new ObjectChangeEventArgs(ObjectChangeReason.Delete);
			foreach(IObjectChange collection in Cache.collections.ToArray())
				collection.OnObjectChanged(theObject, args);
		}
		/// <summary>
		/// Removes the rows marked deleted of every persistent class the dictionary holds.
		/// </summary>
		public void PurgeDeletedObjects() {
			foreach(XPClassInfo classInfo in Dictionary.Classes) {
				if(!XPClassInfo.IsPersistentClass(classInfo.ClassType) || classInfo.GCRecordMember == null) continue;
				CriteriaOperator deleted = new OperandProperty(GCRecordField.StaticName).IsNotNull();
				CriteriaOperatorCollection key = new CriteriaOperatorCollection();
				key.Add(new OperandProperty(classInfo.KeyProperty.Name));
				foreach(object[] row in SelectData(classInfo, key, deleted, true, 0, null)) {
					object loaded = GetLoadedObjectByKey(classInfo, FromStoreValue(classInfo.KeyProperty, row[0]));
					if(loaded != null) Cache.loadedObjects.Remove(loaded);
				}
				Layer.ModifyData(StatementGenerator.Delete(classInfo, this, deleted));
			}
		}
		/// <summary>
		/// An object is new to this session until the session has saved or loaded it.
		/// </summary>
		public bool IsNewObject(object theObject) {
			XPClassInfo classInfo = GetClassInfo(theObject);
			return !ReferenceEquals(GetLoadedObjectByKey(classInfo, classInfo.GetId(theObject)), theObject);
		}
		public object GetKeyValue(object theObject) {
			return GetClassInfo(theObject).GetId(theObject);
		}
		/// <summary>
		/// The stored record of the object's class, through the session's one types manager.
		/// </summary>
		public XPObjectType GetObjectType(object theObject) {
			if(objectTypes == null) objectTypes = new XPObjectTypesManager(this);
			return objectTypes.GetObjectType(GetClassInfo(theObject));
		}
		/// <summary>
		/// One member of many objects of a class, one query per IN chunk: each object to its value.
		/// </summary>
		public IDictionary LoadDelayedProperties(IList objects, XPMemberInfo property) {
			Hashtable result = new Hashtable();
			if(objects.Count == 0) return result;
			XPClassInfo classInfo = GetClassInfo(objects[0]);
			XPMemberInfo key = classInfo.KeyProperty;
			CriteriaOperatorCollection operands = StatementGenerator.GetOperands(new XPMemberInfo[] { key, property });
			Dictionary<object, object> byKey = new Dictionary<object, object>();
			foreach(object theObject in objects) byKey[GetKeyValue(theObject)] = theObject;
			foreach(ICollection chunk in GetRangeHelper.GetInChunks(new ArrayList(byKey.Keys)))
				foreach(object[] row in SelectData(classInfo, operands, new InOperator(key.Name, chunk), true, 0, null))
					result[byKey[FromStoreValue(key, row[0])]] = FromStoreValue(property, row[1]);
			return result;
		}
		/// <summary>
		/// The values of the member paths for one object, in path order.
		/// </summary>
		public object[] LoadDelayedProperties(object theObject, MemberPathCollection props) {
			XPClassInfo classInfo = GetClassInfo(theObject);
			CriteriaOperatorCollection operands = new CriteriaOperatorCollection();
			foreach(MemberInfoCollection path in props)
				operands.Add(new OperandProperty(String.Join(".", path.ConvertAll(member => member.Name))));
			object[] result = new object[props.Count];
			foreach(object[] row in SelectData(classInfo, operands, new BinaryOperator(classInfo.KeyProperty.Name, GetKeyValue(theObject)), true, 1, null))
				for(int i = 0; i < result.Length; i++)
					result[i] = FromStoreValue(props[i][props[i].Count - 1], row[i]);
			return result;
		}
		public IList SelectData(XPClassInfo classInfo, CriteriaOperatorCollection properties, CriteriaOperator criteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			return SelectData(classInfo, properties, criteria, null, null, selectDeleted, topSelectedRecords, sorting);
		}
		/// <summary>
		/// Rows of values, one object[] per row; references come back as keys.
		/// </summary>
		public IList SelectData(XPClassInfo classInfo, CriteriaOperatorCollection properties, CriteriaOperator criteria, CriteriaOperatorCollection groupProperties, CriteriaOperator groupCriteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			UpdateSchema(classInfo);
			SelectStatement statement = StatementGenerator.Select(classInfo, this, properties, criteria, groupProperties, groupCriteria, selectDeleted, topSelectedRecords, sorting);
			return new ArrayList(Layer.SelectData(statement).ResultSet[0].Rows);
		}
		/// <summary>
		/// A persistent object is stored as its key.
		/// </summary>
		public object ExtractPersistentValue(object criterionValue) {
			return criterionValue is IXPSimpleObject ? GetKeyValue(criterionValue) : criterionValue;
		}
	}
}
