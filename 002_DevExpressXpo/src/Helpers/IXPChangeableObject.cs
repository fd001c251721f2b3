namespace DevExpress.Xpo.Helpers {
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// Lets a value container tell its owner that a member it holds has changed.
	/// </summary>
	public interface IXPChangeableObject {
		void FireChangedByCustomPropertyStore(XPMemberInfo property, object oldValue, object newValue);
	}
}
