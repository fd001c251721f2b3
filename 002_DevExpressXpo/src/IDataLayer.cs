namespace DevExpress.Xpo {
	using DevExpress.Xpo.DB;
	/// <summary>
	/// What a session talks to: the store's three calls.
	/// </summary>
	public interface IDataLayer {
		UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables);
		SelectedData SelectData(params SelectStatement[] selects);
		ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
	}
}
