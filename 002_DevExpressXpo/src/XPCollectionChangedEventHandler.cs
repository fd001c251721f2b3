/*
 * Declares the handler signature for events that carry XPCollectionChangedEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void XPCollectionChangedEventHandler(object sender, XPCollectionChangedEventArgs e);
}
