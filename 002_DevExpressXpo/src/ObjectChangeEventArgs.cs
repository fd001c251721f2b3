using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of ObjectChangeEventHandler.
	/// </summary>
	public class ObjectChangeEventArgs : EventArgs {
	}
}
