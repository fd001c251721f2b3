using System;
namespace DevExpress.Xpo.DB.Exceptions {
	/// <summary>
	/// The store's schema lacks what a statement needs, and its AutoCreateOption forbids the change.
	/// </summary>
	public class SchemaCorrectionNeededException : Exception {
		public SchemaCorrectionNeededException(string message) : base(message) { }
	}
}
