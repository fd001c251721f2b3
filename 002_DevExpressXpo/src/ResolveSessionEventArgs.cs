using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of ResolveSessionEventHandler.
	/// </summary>
	public class ResolveSessionEventArgs : EventArgs {
	}
}
