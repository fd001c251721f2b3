/*
 * Declares the handler signature for events that carry ResolveSessionEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void ResolveSessionEventHandler(object sender, ResolveSessionEventArgs e);
}
