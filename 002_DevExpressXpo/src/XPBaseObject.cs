namespace DevExpress.Xpo {
	using System;
	using System.ComponentModel;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// A persistent object: it belongs to a session, which loads, saves and deletes it.
	/// </summary>
	[NonPersistent]
	public abstract class XPBaseObject : IXPSimpleObject, IEditableObject {
		readonly Session session;
		protected XPBaseObject(Session session) {
			this.session = session;
		}
		protected XPBaseObject(Session session, XPClassInfo classInfo) : this(session) { }
		public Session Session { get { return session; } }
		public XPClassInfo ClassInfo { get { throw new NotImplementedException(); } }
		public object GetMemberValue(string propertyName) {
			throw new NotImplementedException();
		}
		protected void OnChanged() {
			throw new NotImplementedException();
		}
		protected void OnChanged(string propertyName, object oldValue, object newValue) {
			throw new NotImplementedException();
		}
		/// <summary>
		/// An assignment of a value equal to the current one changes nothing.
		/// </summary>
		public static bool CanSkipAssignement(object oldValue, object newValue) {
			return object.Equals(oldValue, newValue);
		}
		public void Save() {
			throw new NotImplementedException();
		}
		public void Delete() {
			throw new NotImplementedException();
		}
		void IEditableObject.BeginEdit() {
			throw new NotImplementedException();
		}
		void IEditableObject.EndEdit() {
			throw new NotImplementedException();
		}
		void IEditableObject.CancelEdit() {
			throw new NotImplementedException();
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
