using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of XPCollectionChangedEventHandler.
	/// </summary>
	public class XPCollectionChangedEventArgs : EventArgs {
	}
}
