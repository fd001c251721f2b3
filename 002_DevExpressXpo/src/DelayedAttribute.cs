using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// A member loaded on first access rather than with its row. FieldName names the
	/// XPDelayedProperty field that holds it; members of one GroupName load together.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DelayedAttribute : Attribute {
		public readonly string FieldName;
		public string GroupName;
		public DelayedAttribute() { }
		public DelayedAttribute(string fieldName) {
			this.FieldName = fieldName;
		}
	}
}
