/*
 * Exposes the Session and class metadata tied to an object, both read-only.
 */
namespace DevExpress.Xpo {
	using DevExpress.Xpo.Metadata;

	public interface IXPSimpleObject {
		Session Session { get; }
		XPClassInfo ClassInfo { get; }
	}
}
