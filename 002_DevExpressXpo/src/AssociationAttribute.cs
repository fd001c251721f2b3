using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// Joins the two ends of a one-to-many link that share its name: a reference member on the child
	/// class and a collection property on the owner class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class AssociationAttribute : Attribute {
		public readonly string Name;
		public AssociationAttribute(string name) {
			this.Name = name;
		}
	}
}
