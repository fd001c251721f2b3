using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of ObjectChangeEventHandler.
	/// </summary>
	public class ObjectChangeEventArgs : EventArgs {
		public readonly ObjectChangeReason Reason;
		public ObjectChangeEventArgs(ObjectChangeReason reason) {
			this.Reason = reason;
		}
	}
}
