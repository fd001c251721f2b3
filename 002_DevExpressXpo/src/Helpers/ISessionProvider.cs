/*
 * Adds a read-only Session to the data-layer and dictionary provider chain.
 */
namespace DevExpress.Xpo.Helpers {
	using DevExpress.Xpo.Metadata.Helpers;

	public interface ISessionProvider : IDataLayerProvider {
		Session Session { get; }
	}
}
