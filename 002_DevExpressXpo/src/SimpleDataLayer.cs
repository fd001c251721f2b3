namespace DevExpress.Xpo {
	using System;
	using DevExpress.Xpo.DB;
	/// <summary>
	/// Forwards a session's calls to one store.
	/// </summary>
	public class SimpleDataLayer : IDataLayer {
		public SimpleDataLayer(IDataStore provider) {
			throw new NotImplementedException();
		}
		public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) {
			throw new NotImplementedException();
		}
		public SelectedData SelectData(params SelectStatement[] selects) {
			throw new NotImplementedException();
		}
		public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) {
			throw new NotImplementedException();
		}
	}
}
