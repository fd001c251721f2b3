namespace DevExpress.Xpo {
	/// <summary>
	/// Marks a persistent class that the library keeps for its own service.
	/// </summary>
	public interface IXPOServiceClass {
	}
}
