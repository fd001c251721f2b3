/*
 * Delayed members keep their value in an XPDelayedProperty container, which holds a raw stored
 * value or key until first read. A reference member then resolves its key through the session. Any
 * other member loads together with every unloaded member of its delay group in one call. The
 * prefetch helpers fill many containers at once. XPWeakReference persists a pointer to a saved
 * object as its object type plus a text form of its key.
 */
using System;
using DevExpress.Data.Filtering;
using System.Collections;
using DevExpress.Xpo;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.Data.Filtering.Helpers;
using System.IO;
using System.Globalization;
using DevExpress.Xpo.Exceptions;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Generators;
namespace DevExpress.Xpo {

	public class XPDelayedProperty {
		object _value;
		bool isLoaded;
		object owner;
		XPMemberInfo property;
		Session session;
		public XPDelayedProperty() {}
		internal XPDelayedProperty(Session session, object theObject, XPMemberInfo mi) {
			this.session = session;
			this.owner = theObject;
			this.property = mi;
		}
		internal static string GetGroupName(XPMemberInfo mi) {
			return ((DelayedAttribute)mi.GetAttributeInfo(typeof(DelayedAttribute))).GroupName;
		}

		/// <summary>
		/// With no FieldName, an owner that implements IXPCustomPropertyStore supplies the
		/// container. Otherwise the named member must hold an XPDelayedProperty, or
		/// PropertyMissingException names the type and field.
		/// </summary>
		internal static XPDelayedProperty GetDelayedPropertyContainer(object theObject, XPMemberInfo mi) {
			DelayedAttribute deferredAttribute = (DelayedAttribute)mi.GetAttributeInfo(typeof(DelayedAttribute));
			if(deferredAttribute.FieldName == null || deferredAttribute.FieldName.Length == 0) {
				if(theObject is IXPCustomPropertyStore) {
					return (XPDelayedProperty)((IXPCustomPropertyStore)theObject).GetCustomPropertyValue(mi);
				}
			}
			XPMemberInfo containingProperty = mi.Owner.GetMember(deferredAttribute.FieldName);
			XPDelayedProperty propertyContainer = null;
			if(containingProperty != null) {
				propertyContainer = containingProperty.GetValue(theObject) as XPDelayedProperty;
			}
			if(propertyContainer == null) {
				throw new PropertyMissingException(theObject.GetType().FullName, deferredAttribute.FieldName);
			}
			return propertyContainer;
		}
		/// <summary>
		/// Binds the container to its owner, member and session. The raw value is stored unloaded,
		/// so the first read of Value loads or resolves it.
		/// </summary>
		internal static void Init(Session session, object theObject, XPMemberInfo mi, object val) {
			XPDelayedProperty container = GetDelayedPropertyContainer(theObject, mi);
			container.property = mi;
			container.owner = theObject;
			container._value = val;
			container.isLoaded = false;
			container.session = session;
		}
		/// <summary>
		/// A named field's container made with a new object, not by a row's load, gets its owner
		/// once the object is saved, and keeps its value. A missing field is left to fail on load.
		/// </summary>
		internal static void SetOwner(Session session, object theObject, XPMemberInfo mi) {
			string fieldName = ((DelayedAttribute)mi.GetAttributeInfo(typeof(DelayedAttribute))).FieldName;
			XPMemberInfo field = string.IsNullOrEmpty(fieldName) ? null : mi.Owner.GetMember(fieldName);
			XPDelayedProperty container = field == null ? null : field.GetValue(theObject) as XPDelayedProperty;
			if(container == null || container.owner != null) return;
			container.property = mi;
			container.owner = theObject;
			container.session = session;
		}
		/// <summary>
		/// A delayed member whose value has not been read from the store.
		/// </summary>
		internal static bool IsUnloaded(object theObject, XPMemberInfo mi) {
			return mi.IsDelayed && !GetDelayedPropertyContainer(theObject, mi).IsLoaded;
		}
		internal object InternalValue {
			get { return _value; }
			// Setting the value marks the container unloaded again. For a reference member the
			// value is then treated as a key to resolve on the next read.
			set { isLoaded = false; _value = value; }
		}
		internal static void PreFetchRefProps(Session session, IEnumerable objects, XPMemberInfo property) {
			XPClassInfo type = property.ReferenceType;
			Hashtable ids = new Hashtable();
			List<XPDelayedProperty> containers = new List<XPDelayedProperty>();
			foreach(object theObject in objects) {
				XPDelayedProperty cont = GetDelayedPropertyContainer(theObject, property);
				// A null key resolves to null with no query. A key already loaded in the session
				// is used directly. The remaining keys are collected once each, since ids[id] = id
				// drops duplicates.
				if(!cont.IsLoaded) {
					object id = cont._value;
					if(id == null) {
						cont.isLoaded = true;
						continue;
					}
					object loadedObject = session.GetLoadedObjectByKey(type, id);
					if(loadedObject != null) {
						cont._value = loadedObject;
						cont.isLoaded = true;
					}else{
						ids[id] = id;
						containers.Add(cont);
					}
				}
			}
			if(containers.Count == 0) return;
			IList keys = new ArrayList(ids.Keys);
			List<ObjectsQuery> queries = new List<ObjectsQuery>();
			// Keys are split into In queries, each holding as many keys as
			// XpoDefault.GetTerminalInSize allows for the keys still left. i advances by each
			// chunk until every key is covered.
			for(int i = 0; i < keys.Count;) {
				int chunkSize = XpoDefault.GetTerminalInSize(keys.Count - i);
				queries.Add(new ObjectsQuery(type, new InOperator(type.KeyProperty.Name, GetRangeHelper.GetRange(keys, i, chunkSize)), null, 0, null, false));
				i += chunkSize;
			}
			// The query results stay referenced until after the loop, so the objects are not
			// collected before GetLoadedObjectByKey looks them up. The weak cache above holds
			// loaded objects only weakly.
			ICollection[] loadedObjects = session.GetObjects(queries.ToArray());
			foreach(XPDelayedProperty cont in containers) {
				cont._value = session.GetLoadedObjectByKey(type, cont._value);
				cont.isLoaded = true;
			}
			GC.KeepAlive(loadedObjects);
		}
		internal static void PreFetchGenericProps(Session session, IEnumerable objects, XPMemberInfo property) {
			ArrayList containers = new ArrayList();
			foreach(object theObject in objects) {
				XPDelayedProperty cont = GetDelayedPropertyContainer(theObject, property);
				if(!cont.IsLoaded) {
					containers.Add(theObject);
				}
			}
			if(containers.Count == 0) return;
			// A single call loads the member for all unloaded owners. Each returned entry maps an
			// owner to its value.
			IDictionary loadedValues = session.LoadDelayedProperties(containers, property);
			foreach(DictionaryEntry entry in loadedValues) {
				XPDelayedProperty cont = GetDelayedPropertyContainer(entry.Key, property);
				cont._value = entry.Value;
				cont.isLoaded = true;
			}
		}
		void LoadValue() {
			// Without an owner the raw value stays as is. A new object has nothing in the store,
			// so its current value counts as loaded.
			if(isLoaded) return;
			if(owner == null) return;
			if(session.IsNewObject(owner)) {
				isLoaded = true;
				return;
			}
			XPClassInfo type = property.ReferenceType;
			if(type != null) {
				if(_value != null) {
					// _value holds the key until this point, when it is replaced by the object
					// fetched through the session.
					_value = session.GetObjectByKey(type, _value);
				}
				isLoaded = true;
				return;
			}
			LoadDelayedGroup(session, owner, GetGroupName(property) );
		}

		static void LoadDelayedGroup(Session session, object owner, string groupName) {
			XPClassInfo theClass = session.GetClassInfo(owner);
			MemberPathCollection props = new MemberPathCollection();
			ArrayList properties = new ArrayList();
			// Gathers the group's non-reference delayed members that are not loaded yet. props and
			// properties grow in step, so vals[i] from the single load call belongs to
			// properties[i].
			foreach(XPMemberInfo curProp in theClass.PersistentProperties) {
				if(curProp.IsDelayed && curProp.ReferenceType == null) {
					if(GetGroupName(curProp) != groupName) continue;
					XPDelayedProperty container = GetDelayedPropertyContainer(owner, curProp);
					if(container.IsLoaded) continue;
					props.Add(new MemberInfoCollection(theClass, curProp));
					properties.Add(container);
				}
			}
			object[] vals = session.LoadDelayedProperties(owner, props);
			for(int i = 0; i < props.Count; i++) {
				XPDelayedProperty container = (XPDelayedProperty)properties[i];
				container._value = vals[i];
				container.isLoaded = true;
			}
		}
		public object Value {
			get {
				LoadValue();
				return _value;
			}
			set { SetValue(value); }
		}
		public bool IsLoaded { get { return isLoaded; } }
		internal bool SetValue(object newValue) {
			// Reading Value first loads the old value, so the change notification carries the real
			// previous value rather than a raw key.
			object oldValue = Value;
			// Returns false and fires nothing when CanSkipAssignement judges the assignment
			// redundant.
			if(XPBaseObject.CanSkipAssignement(oldValue, newValue)) return false;
			_value = newValue;
			isLoaded = true;
			IXPChangeableObject changeable = owner as IXPChangeableObject;
			if(changeable != null)
				changeable.FireChangedByCustomPropertyStore(property, oldValue, newValue);
			return true;
		}
	}

	[
	DeferredDeletion(),
	NonPersistent(),
	MemberDesignTimeVisibility(false),
	]
	public abstract class XPCustomObject : XPBaseObject {
		protected XPCustomObject() : this(Session.DefaultSession) { }
		protected XPCustomObject(Session session) : base(session) { }
		protected XPCustomObject(Session session, XPClassInfo classInfo) : base(session, classInfo) { }
		[Browsable(false), MemberDesignTimeVisibility(false)]
		public bool IsDeleted{
			// True when the GCRecord member holds any value, not only a particular one.
			get { return GetMemberValue(GCRecordField.StaticName) != null; }
		}
	}


	[
	DeferredDeletion(true),
	NonPersistent(),
	MemberDesignTimeVisibility(false),
	EditorBrowsable(EditorBrowsableState.Never),
	Browsable(false)
	]
	public class XPDataObject : XPBaseObject {
		public XPDataObject(Session session, XPClassInfo classInfo) : base(session, classInfo) { }
	}

	[NonPersistent(), MemberDesignTimeVisibility(false)]
	public abstract class XPObject : XPCustomObject {
		protected XPObject() : this(Session.DefaultSession) { }
		protected XPObject(Session session) : base(session) { }
		protected XPObject(Session session, XPClassInfo classInfo) : base(session, classInfo) { }
		/// <summary>
		/// Holds -1 until a key is assigned. The setter raises OnChanged only when the value
		/// actually differs.
		/// </summary>
		int oid = -1;
		[Persistent("OID"), Key(true)]
		public int Oid {
			get { return oid; }
			set {
				int val = Oid;
				if(val == value) return;
				oid = value;
				OnChanged("Oid", val, value);
			}
		}
		/// <summary>
		/// Each access builds a new FieldsClass. Oid yields an operand for the nested member path.
		/// </summary>
		public new static FieldsClass Fields { get { return new FieldsClass(); } }
		public new class FieldsClass : XPBaseObject.FieldsClass {
			public FieldsClass() {}
			public FieldsClass(string propertyName) : base(propertyName) {}
			public OperandProperty Oid { get { return new OperandProperty(GetNestedName("Oid")); } }
		}
	}

	[MemberDesignTimeVisibility(false)]
	public class XPWeakReference : XPCustomObject, IXPOServiceClass {
		[Key(true)]public Guid Oid;
		[NonPersistent]protected object TargetKeyValue;
		[Persistent] protected XPObjectType TargetType;
		[NonPersistent]public bool IsAlive { get { return Target != null; } }
		/// <summary>
		/// The getter returns null when no key is stored or the stored type is no longer valid.
		/// Otherwise it fetches the target by type and key.
		/// </summary>
		[NonPersistent]public object Target {
			get {
				if(TargetKeyValue == null)
					return null;
				if(!TargetType.IsValidType)
					return null;
				return Session.GetObjectByKey(TargetType.TypeClassInfo, TargetKeyValue);
			}
			set {
				if(value == null) {
					TargetType = null;
					TargetKeyValue = null;
				} else {
					// Only objects the session does not report as new are accepted as targets.
					if(Session.IsNewObject(value))
						throw new ArgumentException(Res.GetString("XPWeakReference_SavedObjectExpected"));
					TargetType = Session.GetObjectType(value);
					TargetKeyValue = Session.GetKeyValue(value);
				}
				OnChanged();
			}
		}
		public XPWeakReference() { }
		public XPWeakReference(Session session) : base(session) { }
		public XPWeakReference(Session session, object target) : base(session) {
			Target = target;
		}
		public XPWeakReference(IXPSimpleObject target) : this(target.Session, target) { }
		
		[Persistent]
		protected virtual string TargetKey {
			get { return KeyToString(TargetKeyValue); }
			set { TargetKeyValue = StringToKey(value); }
		}
		static public string KeyToString(object key) {
			if(key == null)
				return null;
			// An ArrayList, such as an IdList, is a compound key and yields one part per element,
			// joined by commas. For example, int 5 becomes the type name Int32 followed by the
			// value "5". An empty list gives null.
			ICollection listKeys = key as ArrayList;
			if(listKeys == null)
				listKeys = new object[] { key };
			if(listKeys.Count == 0)
				return null;
			string result = String.Empty;
			foreach(object simple in listKeys) {
				string ss = SimpleKeyToString(simple);
				if(result.Length > 0)
					result += ',';
				result += ss;
			}
			return result;
		}
		static public object StringToKey(string s) {
			if(s == null)
				return null;
			if(s.Length == 0)
				return null;
			// Each parsed pair of type name and text becomes one key part. A single part is
			// returned bare. Several parts are returned as an IdList, so compound keys compare by
			// value.
			ICollection list = SplitStringToSimplePairs(s);
			IdList id = new IdList();
			foreach(object[] pair in list) {
				id.Add(SimpleStringToKey((string)pair[0], (string)pair[1]));
			}
			if(id.Count == 0) return null;
			if(id.Count == 1) return id[0];
			return id;
		}
		static ICollection SplitStringToSimplePairs(string s) {
			ArrayList result = new ArrayList();
			CriteriaLexer lexer = new CriteriaLexer(new StringReader(s));
			// The expected token sequence is property, value, then either a comma or the end. Any
			// other sequence throws ArgumentException. Text with no tokens yields an empty list.
			if(lexer.Advance())
				for(; ; ) {
					OperandProperty op1 = lexer.CurrentValue as OperandProperty;
					if(ReferenceEquals(op1, null)) throw new ArgumentException();
					if(!lexer.Advance()) throw new ArgumentException();
					OperandValue op2 = lexer.CurrentValue as OperandValue;
					if(ReferenceEquals(op2, null)) throw new ArgumentException();
					result.Add(new object[] { op1.PropertyName, op2.Value });
					if(!lexer.Advance()) break;
					if(lexer.CurrentToken != ',') throw new ArgumentException();
					if(!lexer.Advance()) throw new ArgumentException();
				}
			return result;
		}
		static string SimpleKeyToString(object key) {
			if(key == null)
				throw new ArgumentNullException();
			string typeCodeString;
			string value;
			// Guid is matched first because it is not IConvertible. Other convertible keys are
			// written with invariant culture, so the text does not depend on the current locale.
			if(key.GetType() == typeof(Guid)) {
				typeCodeString = "Guid";
				value = ((Guid)key).ToString();
			} else
				if(key is IConvertible) {
					typeCodeString = Type.GetTypeCode(key.GetType()).ToString();
					value = Convert.ToString(key, CultureInfo.InvariantCulture);
				} else {
					throw new ArgumentException();
				}
			return new OperandProperty(typeCodeString).ToString() + new OperandValue(value).ToString();
		}
		static object SimpleStringToKey(string typeCodeString, string value) {
			if(typeCodeString == "Guid") {
				return new Guid(value);
			}
			// Type names are parsed case-sensitively. For example, ("Int32", "42") becomes the int
			// 42, parsed with invariant culture. An unknown name makes Enum.Parse throw.
			TypeCode typeCode = (TypeCode)Enum.Parse(typeof(TypeCode), typeCodeString, false);
			return Convert.ChangeType(value, typeCode, CultureInfo.InvariantCulture);
		}
	}
}
