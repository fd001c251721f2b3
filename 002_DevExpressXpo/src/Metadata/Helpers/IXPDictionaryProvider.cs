/*
 * Base contract exposing a read-only XPDictionary, extended by several provider interfaces.
 */
namespace DevExpress.Xpo.Metadata.Helpers {
	public interface IXPDictionaryProvider {
		XPDictionary Dictionary { get; }
	}
}
