using System;
namespace DevExpress.Xpo.Helpers {
	/// <summary>
	/// A weak handle on a live object. There is one record per object, kept in a table that finds
	/// it from the object or from the record itself, so every weak cache shares it.
	/// </summary>
	public sealed class ObjectRecord {
		static readonly ObjectHashTable records = new ObjectHashTable();
		readonly WeakReference reference;
		readonly int hashCode;
		ObjectRecord(object theObject) {
			this.reference = new WeakReference(theObject);
			// Kept from the object so the table finds the record from the object's own hash.
			this.hashCode = theObject.GetHashCode();
		}
		public object Object { get { return reference.Target; } }
		public bool IsAlive { get { return reference.IsAlive; } }
		public override int GetHashCode() {
			return hashCode;
		}
		public static ObjectRecord GetObjectRecord(object theObject) {
			lock(records) {
				ObjectRecord record = (ObjectRecord)records[theObject];
				if(record == null) {
					record = new ObjectRecord(theObject);
					records.Add(record, record);
				}
				return record;
			}
		}
		/// <summary>
		/// Drops the records whose objects have been collected.
		/// </summary>
		public static void Compact() {
			lock(records) {
				foreach(ObjectRecord record in new System.Collections.ArrayList(records.Keys)) {
					if(!record.IsAlive) records.Remove(record);
				}
			}
		}
	}
}
