using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of SchemaInitEventHandler.
	/// </summary>
	public class SchemaInitEventArgs : EventArgs {
	}
}
