using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// Stores a member that would not be stored otherwise; MapTo, when given, names its column.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class PersistentAttribute : Attribute {
		public readonly string MapTo;
		public PersistentAttribute() { }
		public PersistentAttribute(string mapTo) {
			this.MapTo = mapTo;
		}
	}
}
