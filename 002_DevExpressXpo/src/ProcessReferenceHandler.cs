/*
 * Callback taking an object and member metadata, returning an object result.
 */
namespace DevExpress.Xpo {
	using DevExpress.Xpo.Metadata;

	public delegate object ProcessReferenceHandler(object theObject, XPMemberInfo member);
}
