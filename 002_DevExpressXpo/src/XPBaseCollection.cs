namespace DevExpress.Xpo {
	using System;
	using System.ComponentModel;
	using DevExpress.Xpo.Helpers;
	/// <summary>
	/// A bindable list of persistent objects and the properties a grid shows for them.
	/// </summary>
	public abstract class XPBaseCollection {
		public static PropertyDescriptorCollection GetItemProperties(ItemProperties itemProperties, PropertyDescriptor[] listAccessors) {
			throw new NotImplementedException();
		}
		public static string GetListName(PropertyDescriptor[] listAccessors) {
			throw new NotImplementedException();
		}
		/// <summary>
		/// The item properties of a list whose class its context gives.
		/// </summary>
		public class ItemProperties {
			public readonly IXPClassInfoProvider Context;
			public ItemProperties(IXPClassInfoProvider context) {
				this.Context = context;
			}
			public virtual string GetDisplayableProperties() {
				throw new NotImplementedException();
			}
		}
	}
}
