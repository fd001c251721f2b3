namespace DevExpress.Xpo.DB {
	public enum UpdateSchemaResult {
		SchemaExists,
		FirstTableNotExists,
	}
	/// <summary>
	/// A database as the persistence code sees it: a schema to update, selects and modifications.
	/// </summary>
	public interface IDataStore {
		AutoCreateOption AutoCreateOption { get; }
		UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables);
		SelectedData SelectData(params SelectStatement[] selects);
		ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
	}
	public interface IDataStoreSchemaExplorer {
		string[] GetStorageTablesList();
		DBTable[] GetStorageTables(params string[] tables);
	}
}
