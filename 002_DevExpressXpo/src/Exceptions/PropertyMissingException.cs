/*
 * Builds its message from both names: ("buttons", "Colour") gives The class 'buttons' has no
 * member 'Colour'.
 */
using System;
namespace DevExpress.Xpo.Exceptions {
	public class PropertyMissingException : Exception {
		public PropertyMissingException(string className, string propertyName)
			: base(String.Format("The class '{0}' has no member '{1}'.", className, propertyName)) {
		}
	}
}
