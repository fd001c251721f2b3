namespace DevExpress.Xpo.DB {
	using System;
	using System.Data;
	/// <summary>
	/// The SQL Server store: writes each statement as SQL and runs it on the connection.
	/// </summary>
	public class MSSqlConnectionProvider : IDataStore, IDataStoreSchemaExplorer, ISqlGeneratorFormatter {
		public static IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption) {
			throw new NotImplementedException();
		}
		public static IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			throw new NotImplementedException();
		}
		public static string GetConnectionString(string server, string database) {
			throw new NotImplementedException();
		}
		public static string GetConnectionString(string server, string userid, string password, string database) {
			throw new NotImplementedException();
		}
		public IDbConnection Connection { get { throw new NotImplementedException(); } }
		public AutoCreateOption AutoCreateOption { get { throw new NotImplementedException(); } }
		public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) {
			throw new NotImplementedException();
		}
		public SelectedData SelectData(params SelectStatement[] selects) {
			throw new NotImplementedException();
		}
		public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) {
			throw new NotImplementedException();
		}
		public string[] GetStorageTablesList() {
			throw new NotImplementedException();
		}
		public DBTable[] GetStorageTables(params string[] tables) {
			throw new NotImplementedException();
		}
	}
}
