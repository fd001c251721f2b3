using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// With Enabled, Delete marks the row through GCRecord instead of removing it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class DeferredDeletionAttribute : Attribute {
		public readonly bool Enabled;
		public DeferredDeletionAttribute() : this(true) { }
		public DeferredDeletionAttribute(bool enabled) {
			this.Enabled = enabled;
		}
	}
}
