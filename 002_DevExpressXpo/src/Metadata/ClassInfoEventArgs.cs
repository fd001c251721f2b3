using System;
namespace DevExpress.Xpo.Metadata {
	/// <summary>
	/// The arguments of ClassInfoEventHandler.
	/// </summary>
	public class ClassInfoEventArgs : EventArgs {
	}
}
