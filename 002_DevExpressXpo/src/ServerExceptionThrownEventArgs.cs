/*
 * Event data carrying a server-side exception and an action that handlers may change; the
 * exception is read-only, and the one-argument constructor defaults the action to Skip.
 */
using System;
namespace DevExpress.Xpo {
	
	public class ServerExceptionThrownEventArgs : EventArgs {
		Exception _Exception;
		ServerExceptionThrownAction _Action;
		public ServerExceptionThrownEventArgs(Exception exception, ServerExceptionThrownAction action) {
			this._Exception = exception;
			this._Action = action;
		}
		public ServerExceptionThrownEventArgs(Exception exception) : this(exception, ServerExceptionThrownAction.Skip) { }
		public ServerExceptionThrownAction Action { get { return _Action; } set { _Action = value; } }
		public Exception Exception { get { return _Exception; } }
	}
}
