/*
 * Declares the handler signature for events that carry ObjectChangeEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void ObjectChangeEventHandler(object sender, ObjectChangeEventArgs e);
}
