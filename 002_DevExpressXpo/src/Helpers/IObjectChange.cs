/*
 * Lets an implementer receive object-change notifications with a sender and event arguments.
 */
namespace DevExpress.Xpo.Helpers {
	public interface IObjectChange {
		void OnObjectChanged(object sender, ObjectChangeEventArgs args);
	}
}
