using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of SessionManipulationEventHandler.
	/// </summary>
	public class SessionManipulationEventArgs : EventArgs {
	}
}
