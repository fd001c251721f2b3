using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// The arguments of ObjectManipulationEventHandler.
	/// </summary>
	public class ObjectManipulationEventArgs : EventArgs {
	}
}
