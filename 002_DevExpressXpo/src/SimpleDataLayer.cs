/*
 * Sends selects and modifications straight to the store. Schema updates pass through a per-layer
 * set of table names, so each table reaches the store's UpdateSchema only until one call for it
 * succeeds.
 */
namespace DevExpress.Xpo {
	using System.Collections.Generic;
	using DevExpress.Xpo.DB;
	/// <summary>
	/// Forwards a session's calls to one store, updating each table's schema once.
	/// </summary>
	public class SimpleDataLayer : IDataLayer {
		readonly IDataStore provider;
		readonly HashSet<string> updatedTables = new HashSet<string>();
		public SimpleDataLayer(IDataStore provider) {
			this.provider = provider;
		}
		public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) {
			List<DBTable> newTables = new List<DBTable>();
			// The lock makes the check and the update one step, so two threads don't both send the
			// same new table.
			lock(updatedTables) {
				foreach(DBTable table in tables)
					if(!updatedTables.Contains(table.Name)) newTables.Add(table);
				if(newTables.Count == 0) return UpdateSchemaResult.SchemaExists;
				UpdateSchemaResult result = provider.UpdateSchema(dontCreateIfFirstTableNotExist, newTables.ToArray());
				// Names are recorded only on SchemaExists; after FirstTableNotExists, all the
				// tables are tried again on the next call.
				if(result == UpdateSchemaResult.SchemaExists)
					foreach(DBTable table in newTables) updatedTables.Add(table.Name);
				return result;
			}
		}
		public SelectedData SelectData(params SelectStatement[] selects) {
			return provider.SelectData(selects);
		}
		public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) {
			return provider.ModifyData(dmlStatements);
		}
	}
}
