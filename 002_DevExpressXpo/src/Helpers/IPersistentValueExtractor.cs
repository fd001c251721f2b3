/*
 * Maps a criterion value to another object through one ExtractPersistentValue call.
 */
namespace DevExpress.Xpo.Helpers {
	public interface IPersistentValueExtractor {
		object ExtractPersistentValue(object criterionValue);
	}
}
