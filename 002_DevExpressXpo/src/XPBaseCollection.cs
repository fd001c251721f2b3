namespace DevExpress.Xpo {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Reflection;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	using DevExpress.Xpo.Metadata.Helpers;
	/// <summary>
	/// A bindable list of persistent objects and the properties a grid shows for them.
	/// </summary>
	public abstract class XPBaseCollection {
		/// <summary>
		/// With no accessors, the properties the context names; with accessors, every property of the
		/// class that the last accessor's collection holds.
		/// </summary>
		public static PropertyDescriptorCollection GetItemProperties(ItemProperties itemProperties, PropertyDescriptor[] listAccessors) {
			if(listAccessors == null || listAccessors.Length == 0)
				return GetItemProperties(itemProperties.Context.ClassInfo, itemProperties.GetDisplayableProperties());
			MemberPropertyDescriptor last = listAccessors[listAccessors.Length - 1] as MemberPropertyDescriptor;
			return GetItemProperties(last == null ? null : last.ItemClassInfo, String.Empty);
		}
		/// <summary>
		/// Names separated by ';'; none means every persistent member and association collection.
		/// </summary>
		static PropertyDescriptorCollection GetItemProperties(XPClassInfo classInfo, string displayableProperties) {
			List<PropertyDescriptor> result = new List<PropertyDescriptor>();
			if(classInfo != null && String.IsNullOrEmpty(displayableProperties)) {
				foreach(XPMemberInfo member in classInfo.PersistentProperties)
					result.Add(new MemberPropertyDescriptor(classInfo, member.Name));
				foreach(PropertyInfo collection in classInfo.AssociationCollections)
					result.Add(new MemberPropertyDescriptor(classInfo, collection.Name));
			} else if(classInfo != null) {
				foreach(string name in displayableProperties.Split(';'))
					if(name.Length > 0) result.Add(new MemberPropertyDescriptor(classInfo, name));
			}
			return new PropertyDescriptorCollection(result.ToArray());
		}
		public static string GetListName(PropertyDescriptor[] listAccessors) {
			return listAccessors == null || listAccessors.Length == 0 ? String.Empty : listAccessors[listAccessors.Length - 1].Name;
		}
		/// <summary>
		/// The item properties of a list whose class its context gives.
		/// </summary>
		public class ItemProperties {
			public readonly IXPClassInfoProvider Context;
			public ItemProperties(IXPClassInfoProvider context) {
				this.Context = context;
			}
			/// <summary>
			/// The names of the properties to show; empty for all.
			/// </summary>
			public virtual string GetDisplayableProperties() {
				return String.Empty;
			}
		}
		/// <summary>
		/// A member path of a class, read and written through its members; an association collection
		/// is a list property whose items are of the class at the association's other end.
		/// </summary>
		sealed class MemberPropertyDescriptor : PropertyDescriptor {
			readonly XPClassInfo classInfo;
			readonly MemberInfoCollection path;
			public readonly XPClassInfo ItemClassInfo;
			public MemberPropertyDescriptor(XPClassInfo classInfo, string name) : base(name, null) {
				this.classInfo = classInfo;
				this.path = new MemberInfoCollection(classInfo, name);
				XPMemberInfo last = Last;
				if(typeof(XPBaseCollection).IsAssignableFrom(last.MemberType))
					ItemClassInfo = last.Owner.GetAssociationReference(last.Name).Owner;
			}
			XPMemberInfo Last { get { return path[path.Count - 1]; } }
			public override Type ComponentType { get { return classInfo.ClassType; } }
			public override Type PropertyType { get { return Last.MemberType; } }
			public override bool IsReadOnly { get { return ItemClassInfo != null; } }
			object GetOwner(object component) {
				for(int i = 0; i < path.Count - 1 && component != null; i++)
					component = path[i].GetValue(component);
				return component;
			}
			public override object GetValue(object component) {
				object owner = GetOwner(component);
				return owner == null ? null : Last.GetValue(owner);
			}
			/// <summary>
			/// Marks the object that holds the member changed, so its next EndEdit saves it.
			/// </summary>
			public override void SetValue(object component, object value) {
				object owner = GetOwner(component);
				if(owner == null) return;
				Last.SetValue(owner, value);
				XPBaseObject persistent = owner as XPBaseObject;
				if(persistent != null) persistent.IsChanged = true;
				OnValueChanged(component, EventArgs.Empty);
			}
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}
