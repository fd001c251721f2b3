/*
 * Declares the handler signature for events that carry SchemaInitEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void SchemaInitEventHandler(object sender, SchemaInitEventArgs e);
}
