/*
 * Declares the handler signature for events that carry SessionManipulationEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void SessionManipulationEventHandler(object sender, SessionManipulationEventArgs e);
}
