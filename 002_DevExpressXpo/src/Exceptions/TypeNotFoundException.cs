using System;
namespace DevExpress.Xpo.Exceptions {
	/// <summary>
	/// No type record with this id exists, or its class can't be loaded.
	/// </summary>
	public class TypeNotFoundException : Exception {
		public TypeNotFoundException(int typeId)
			: base(String.Format("The type with id {0} was not found.", typeId)) {
		}
	}
}
