using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// Marks the key member; with AutoGenerate the key is made when the object is first saved.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class KeyAttribute : Attribute {
		public readonly bool AutoGenerate;
		public KeyAttribute(bool autoGenerate) {
			this.AutoGenerate = autoGenerate;
		}
	}
}
