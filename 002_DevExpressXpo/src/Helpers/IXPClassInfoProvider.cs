/*
 * Adds a read-only ClassInfo property on top of dictionary access.
 */
namespace DevExpress.Xpo.Helpers {
	using DevExpress.Xpo.Metadata;
	using DevExpress.Xpo.Metadata.Helpers;

	public interface IXPClassInfoProvider : IXPDictionaryProvider {
		XPClassInfo ClassInfo { get; }
	}
}
