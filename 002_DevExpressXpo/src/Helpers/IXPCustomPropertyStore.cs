namespace DevExpress.Xpo.Helpers {
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// Holds the values of members that have no CLR field behind them.
	/// </summary>
	public interface IXPCustomPropertyStore {
		object GetCustomPropertyValue(XPMemberInfo property);
	}
}
