namespace DevExpress.Xpo.Metadata {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using DevExpress.Xpo.Exceptions;
	using DevExpress.Xpo.Metadata.Helpers;
	/// <summary>
	/// The metadata of one class. A persistent class is stored in a table named after it, which
	/// holds its persistent members and those of its base classes: public fields and read-write
	/// properties, and non-public ones marked [Persistent], but none marked [NonPersistent].
	/// </summary>
	public class XPClassInfo {
		readonly XPDictionary dictionary;
		readonly Type classType;
		List<XPMemberInfo> persistentProperties;
		readonly Dictionary<string, XPMemberInfo> otherMembers = new Dictionary<string, XPMemberInfo>();
		XPMemberInfo keyProperty;
		readonly Dictionary<string, XPMemberInfo> associationReferences = new Dictionary<string, XPMemberInfo>();
		public XPClassInfo(XPDictionary dictionary, Type classType) {
			this.dictionary = dictionary;
			this.classType = classType;
		}
		public XPDictionary Dictionary { get { return dictionary; } }
		public Type ClassType { get { return classType; } }
		public string FullName { get { return classType.FullName; } }
		public string AssemblyName { get { return classType.Assembly.GetName().Name; } }
		public string TableName { get { return classType.Name; } }
		public static bool IsPersistentClass(Type type) {
			return typeof(IXPSimpleObject).IsAssignableFrom(type) && !type.IsDefined(typeof(NonPersistentAttribute), false);
		}
		public XPMemberInfo KeyProperty {
			get {
				EnsureMembers();
				return keyProperty;
			}
		}
		/// <summary>
		/// The class whose id space the key is numbered in: every class has a table and a key
		/// numbering of its own.
		/// </summary>
		public XPClassInfo IdClass { get { return this; } }
		/// <summary>
		/// The stored members, key first.
		/// </summary>
		public ICollection PersistentProperties {
			get {
				EnsureMembers();
				return persistentProperties;
			}
		}
		/// <summary>
		/// The deferred-deletion member, or null when the class deletes its rows at once.
		/// </summary>
		public XPMemberInfo GCRecordMember { get { return GetMember(GCRecordField.StaticName); } }
		void EnsureMembers() {
			if(persistentProperties != null) return;
			lock(otherMembers) {
				if(persistentProperties != null) return;
				List<XPMemberInfo> members = new List<XPMemberInfo>();
				Dictionary<string, bool> seen = new Dictionary<string, bool>();
				for(Type type = classType; type != null && type != typeof(XPBaseObject) && type != typeof(object); type = type.BaseType) {
					foreach(MemberInfo member in type.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						if(seen.ContainsKey(member.Name) || !IsPersistentMember(member)) continue;
						seen.Add(member.Name, true);
						XPMemberInfo info = new XPMemberInfo(this, member);
						if(info.IsKey) {
							keyProperty = info;
							members.Insert(0, info);
						} else {
							members.Add(info);
						}
					}
				}
				DeferredDeletionAttribute deferred = (DeferredDeletionAttribute)Attribute.GetCustomAttribute(classType, typeof(DeferredDeletionAttribute), true);
				if(deferred != null && deferred.Enabled)
					members.Add(new GCRecordField(this));
				persistentProperties = members;
			}
		}
		static bool IsPersistentMember(MemberInfo member) {
			if(member.IsDefined(typeof(NonPersistentAttribute), true) || member.Name.IndexOf('<') >= 0) return false;
			bool marked = member.IsDefined(typeof(PersistentAttribute), true);
			FieldInfo field = member as FieldInfo;
			if(field != null)
				return marked || (field.IsPublic && !field.IsInitOnly);
			PropertyInfo property = member as PropertyInfo;
			if(property == null || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0) return false;
			if(typeof(XPBaseCollection).IsAssignableFrom(property.PropertyType)) return false;
			return marked || (property.GetGetMethod(false) != null && property.GetSetMethod(false) != null);
		}
		public object GetId(object theObject) {
			return KeyProperty.GetValue(theObject);
		}
		/// <summary>
		/// A persistent member by name, or else any field or property the class declares; null when
		/// there is none.
		/// </summary>
		public XPMemberInfo GetMember(string memberName) {
			foreach(XPMemberInfo member in PersistentProperties)
				if(member.Name == memberName) return member;
			lock(otherMembers) {
				XPMemberInfo result;
				if(otherMembers.TryGetValue(memberName, out result)) return result;
				for(Type type = classType; type != null && result == null; type = type.BaseType) {
					MemberInfo[] found = type.GetMember(memberName, MemberTypes.Field | MemberTypes.Property, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if(found.Length > 0) result = new XPMemberInfo(this, found[0]);
				}
				otherMembers[memberName] = result;
				return result;
			}
		}
		/// <summary>
		/// The public collection properties marked [Association].
		/// </summary>
		public IEnumerable<PropertyInfo> AssociationCollections {
			get {
				foreach(PropertyInfo property in classType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if(typeof(XPBaseCollection).IsAssignableFrom(property.PropertyType) && property.IsDefined(typeof(AssociationAttribute), true))
						yield return property;
			}
		}
		/// <summary>
		/// The other end of an association collection property: the reference member, on a persistent
		/// class of this class's assembly, that has the same association name and points here.
		/// </summary>
		public XPMemberInfo GetAssociationReference(string collectionName) {
			lock(associationReferences) {
				XPMemberInfo result;
				if(associationReferences.TryGetValue(collectionName, out result)) return result;
				XPMemberInfo collection = GetMember(collectionName);
				AssociationAttribute association = collection == null ? null : (AssociationAttribute)collection.GetAttributeInfo(typeof(AssociationAttribute));
				if(association == null) throw new PropertyMissingException(FullName, collectionName);
				foreach(Type type in classType.Assembly.GetTypes()) {
					if(result != null || !IsPersistentClass(type)) continue;
					foreach(MemberInfo member in type.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						AssociationAttribute other = (AssociationAttribute)Attribute.GetCustomAttribute(member, typeof(AssociationAttribute), true);
						if(other == null || other.Name != association.Name) continue;
						XPMemberInfo reference = dictionary.GetClassInfo(type).GetMember(member.Name);
						if(reference.ReferenceType != null && reference.ReferenceType.ClassType.IsAssignableFrom(classType)) {
							result = reference;
							break;
						}
					}
				}
				if(result == null) throw new PropertyMissingException(FullName, collectionName);
				associationReferences.Add(collectionName, result);
				return result;
			}
		}
		/// <summary>
		/// Makes the metadata of this class and of every class it refers to, each once.
		/// </summary>
		public void TouchRecursive(Hashtable visited) {
			if(visited.ContainsKey(this)) return;
			visited.Add(this, this);
			foreach(XPClassInfo refType in GetRefTypes())
				refType.TouchRecursive(visited);
		}
		/// <summary>
		/// The classes this class's reference members point to.
		/// </summary>
		public XPClassInfo[] GetRefTypes() {
			List<XPClassInfo> result = new List<XPClassInfo>();
			foreach(XPMemberInfo member in PersistentProperties)
				if(member.ReferenceType != null && !result.Contains(member.ReferenceType)) result.Add(member.ReferenceType);
			return result.ToArray();
		}
		/// <summary>
		/// Objects are made from rows through their class, so an abstract one can't be queried.
		/// </summary>
		public void CheckAbstractReference() {
			if(classType.IsAbstract)
				throw new InvalidOperationException("The class '" + FullName + "' is abstract, so its objects can't be loaded.");
		}
	}
}
