namespace DevExpress.Xpo {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using DevExpress.Xpo.Exceptions;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// A persistent object: it belongs to a session, which loads, saves and deletes it. Members with
	/// no CLR field behind them keep their values here.
	/// </summary>
	[NonPersistent]
	public abstract class XPBaseObject : IXPSimpleObject, IEditableObject, IXPCustomPropertyStore, IXPChangeableObject {
		readonly Session session;
		XPClassInfo classInfo;
		readonly Dictionary<string, object> customPropertyValues = new Dictionary<string, object>();
		readonly Dictionary<string, XPCollection> collections = new Dictionary<string, XPCollection>();
		/// <summary>
		/// Set by a change, cleared when the object is loaded or saved.
		/// </summary>
		internal bool IsChanged;
		protected XPBaseObject(Session session) {
			this.session = session;
		}
		protected XPBaseObject(Session session, XPClassInfo classInfo) : this(session) {
			this.classInfo = classInfo;
		}
		public Session Session { get { return session; } }
		public XPClassInfo ClassInfo {
			get {
				if(classInfo == null) classInfo = session.GetClassInfo(this);
				return classInfo;
			}
		}
		public object GetMemberValue(string propertyName) {
			XPMemberInfo member = ClassInfo.GetMember(propertyName);
			if(member == null) throw new PropertyMissingException(ClassInfo.FullName, propertyName);
			return member.GetValue(this);
		}
		/// <summary>
		/// The objects whose reference of the same association points here, made once and kept.
		/// </summary>
		protected XPCollection GetCollection(string propertyName) {
			XPCollection result;
			if(!collections.TryGetValue(propertyName, out result)) {
				result = new XPCollection(this, ClassInfo.GetAssociationReference(propertyName));
				collections.Add(propertyName, result);
			}
			return result;
		}
		/// <summary>
		/// A delayed member gets its value container here on first request.
		/// </summary>
		object IXPCustomPropertyStore.GetCustomPropertyValue(XPMemberInfo property) {
			object value;
			if(!customPropertyValues.TryGetValue(property.Name, out value) && property.IsDelayed)
				customPropertyValues[property.Name] = value = new XPDelayedProperty(session, this, property);
			return value;
		}
		void IXPChangeableObject.FireChangedByCustomPropertyStore(XPMemberInfo property, object oldValue, object newValue) {
			OnChanged(property.Name, oldValue, newValue);
		}
		internal void SetCustomPropertyValue(XPMemberInfo property, object value) {
			customPropertyValues[property.Name] = value;
		}
		protected void OnChanged() {
			IsChanged = true;
		}
		protected void OnChanged(string propertyName, object oldValue, object newValue) {
			IsChanged = true;
		}
		/// <summary>
		/// An assignment of a value equal to the current one changes nothing.
		/// </summary>
		public static bool CanSkipAssignement(object oldValue, object newValue) {
			return object.Equals(oldValue, newValue);
		}
		public void Save() {
			session.Save(this);
		}
		public void Delete() {
			session.Delete(this);
		}
		void IEditableObject.BeginEdit() {
		}
		/// <summary>
		/// Ends an edit by saving a new or changed object.
		/// </summary>
		void IEditableObject.EndEdit() {
			if(IsChanged || session.IsNewObject(this)) Save();
		}
		void IEditableObject.CancelEdit() {
		}
		public static FieldsClass Fields { get { return new FieldsClass(); } }
		/// <summary>
		/// Criteria operands for the members, named by their path from the class the chain starts at.
		/// </summary>
		public class FieldsClass {
			readonly string propertyName;
			public FieldsClass() { }
			public FieldsClass(string propertyName) {
				this.propertyName = propertyName;
			}
			protected string GetNestedName(string nestedPropertyName) {
				return String.IsNullOrEmpty(propertyName) ? nestedPropertyName : propertyName + "." + nestedPropertyName;
			}
		}
	}
}
