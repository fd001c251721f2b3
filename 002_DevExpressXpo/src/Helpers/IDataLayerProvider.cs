/*
 * Extends the dictionary provider contract with a read-only DataLayer property.
 */
namespace DevExpress.Xpo.Helpers {
	using DevExpress.Xpo.Metadata.Helpers;

	public interface IDataLayerProvider : IXPDictionaryProvider {
		IDataLayer DataLayer { get; }
	}
}
