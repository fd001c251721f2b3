namespace DevExpress.Xpo.Helpers {
	/// <summary>
	/// Supplies both class metadata and a session.
	/// </summary>
	public interface IXPClassInfoAndSessionProvider : IXPClassInfoProvider, ISessionProvider {
	}
}
