/*
 * Declares the handler signature for events that carry ObjectManipulationEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void ObjectManipulationEventHandler(object sender, ObjectManipulationEventArgs e);
}
