/*
 * Declares the handler signature for events that carry ClassInfoEventArgs.
 */
namespace DevExpress.Xpo.Metadata {
	public delegate void ClassInfoEventHandler(object sender, ClassInfoEventArgs e);
}
