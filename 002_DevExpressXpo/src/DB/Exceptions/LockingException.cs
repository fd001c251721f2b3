/*
 * Signals a failed synchronization with one fixed message; no constructor takes a message or an
 * inner exception.
 */
using System;
namespace DevExpress.Xpo.DB.Exceptions {
	public class LockingException : Exception {
		public LockingException() : base("The operation could not be synchronized.") { }
	}
}
