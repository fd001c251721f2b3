namespace DevExpress.Xpo.Metadata {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using DevExpress.Xpo.Helpers;
	/// <summary>
	/// The metadata of one member of a class: a field or property, or a member with no CLR field
	/// behind it whose value lives in the object's IXPCustomPropertyStore.
	/// </summary>
	public class XPMemberInfo {
		readonly XPClassInfo owner;
		readonly MemberInfo member;
		readonly string name;
		readonly Type memberType;
		internal XPMemberInfo(XPClassInfo owner, MemberInfo member) {
			this.owner = owner;
			this.member = member;
			this.name = member.Name;
			this.memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
		}
		protected XPMemberInfo(XPClassInfo owner, string name, Type memberType) {
			this.owner = owner;
			this.name = name;
			this.memberType = memberType;
		}
		public string Name { get { return name; } }
		public XPClassInfo Owner { get { return owner; } }
		public Type MemberType { get { return memberType; } }
		/// <summary>
		/// The column: the name [Persistent] gives, else the member's own.
		/// </summary>
		public string MappingField {
			get {
				PersistentAttribute persistent = (PersistentAttribute)GetAttributeInfo(typeof(PersistentAttribute));
				return persistent != null && persistent.MapTo != null ? persistent.MapTo : name;
			}
		}
		public bool IsKey { get { return GetAttributeInfo(typeof(KeyAttribute)) != null; } }
		public bool IsAutoGenerate {
			get {
				KeyAttribute key = (KeyAttribute)GetAttributeInfo(typeof(KeyAttribute));
				return key != null && key.AutoGenerate;
			}
		}
		/// <summary>
		/// The persistent class a reference member points to; null for other members.
		/// </summary>
		public XPClassInfo ReferenceType {
			get { return XPClassInfo.IsPersistentClass(memberType) ? owner.Dictionary.GetClassInfo(memberType) : null; }
		}
		public bool IsPersistent { get { return ((ICollection<XPMemberInfo>)owner.PersistentProperties).Contains(this); } }
		public bool IsDelayed { get { return GetAttributeInfo(typeof(DelayedAttribute)) != null; } }
		public object GetValue(object theObject) {
			if(member is FieldInfo) return ((FieldInfo)member).GetValue(theObject);
			if(member is PropertyInfo) return ((PropertyInfo)member).GetValue(theObject, null);
			return ((IXPCustomPropertyStore)theObject).GetCustomPropertyValue(this);
		}
		public void SetValue(object theObject, object value) {
			if(member is FieldInfo) ((FieldInfo)member).SetValue(theObject, value);
			else if(member is PropertyInfo) ((PropertyInfo)member).SetValue(theObject, value, null);
			else ((XPBaseObject)theObject).SetCustomPropertyValue(this, value);
		}
		public Attribute GetAttributeInfo(Type attributeType) {
			return member == null ? null : Attribute.GetCustomAttribute(member, attributeType, true);
		}
	}
}
