namespace DevExpress.Xpo {
	using System.Collections.Generic;
	using DevExpress.Xpo.DB;
	/// <summary>
	/// A property, named in criteria text, and the direction to sort it in.
	/// </summary>
	public class SortProperty {
		public readonly string PropertyName;
		public readonly SortingDirection Direction;
		public SortProperty(string propertyName, SortingDirection direction) {
			this.PropertyName = propertyName;
			this.Direction = direction;
		}
	}
	/// <summary>
	/// Sort properties, the first sorting first.
	/// </summary>
	public class SortingCollection : List<SortProperty> {
	}
}
