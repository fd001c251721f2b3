/*
 * Reads and writes one value on a given object through paired GetValue and SetValue calls.
 */
namespace DevExpress.Xpo.Metadata {
	using DevExpress.Data;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo;
	using DevExpress.Xpo.Exceptions;
	using DevExpress.Xpo.DB;
	using DevExpress.Xpo.DB.Exceptions;
	public interface IFieldAccessor {
		void SetValue(object theObject, object value);
		object GetValue(object theObject);
	}
}
