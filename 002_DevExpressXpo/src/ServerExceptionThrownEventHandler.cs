/*
 * Declares the handler signature for events that carry ServerExceptionThrownEventArgs.
 */
namespace DevExpress.Xpo {
	public delegate void ServerExceptionThrownEventHandler(object sender, ServerExceptionThrownEventArgs e);
}
