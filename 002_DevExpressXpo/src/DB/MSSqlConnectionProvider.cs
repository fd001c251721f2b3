/*
 * Runs XPO's statements on SQL Server over one IDbConnection. SelectSqlGenerator and
 * ModificationSqlGenerator write the SQL, CreateCommand binds the collected values to @p0, @p1 and
 * so on, and Read turns the rows into arrays with null for DBNull. UpdateSchema compares each
 * wanted table with what GetStorageTables reads from INFORMATION_SCHEMA, then creates the table or
 * adds the missing columns. The connection is opened on first use, left open, and never closed by
 * this class.
 */
namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using DevExpress.Xpo.DB.Exceptions;
	/// <summary>
	/// The SQL Server store: writes each statement as SQL and runs it on the connection, which it
	/// opens when a call needs it. Values travel as parameters @p0, @p1, ...
	/// </summary>
	public class MSSqlConnectionProvider : IDataStore, IDataStoreSchemaExplorer, ISqlGeneratorFormatter {
		public const string XpoProviderTypeString = "MSSqlServer";
		readonly IDbConnection connection;
		readonly AutoCreateOption autoCreateOption;
		/// <summary>
		/// Registers the provider's key and factory; Register() forces it.
		/// </summary>
		static MSSqlConnectionProvider() {
			DataStoreBase.RegisterDataStoreProvider(XpoProviderTypeString, new DataStoreCreationFromStringDelegate(CreateProviderFromString));
			DataStoreBase.RegisterFactory(new MSSqlProviderFactory());
		}
		/// <summary>
		/// Empty on purpose: calling it runs the static constructor.
		/// </summary>
		public static void Register() { }
		public MSSqlConnectionProvider(IDbConnection connection, AutoCreateOption autoCreateOption) {
			this.connection = connection;
			this.autoCreateOption = autoCreateOption;
		}
		public static IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption) {
			return new MSSqlConnectionProvider(connection, autoCreateOption);
		}
		/// <summary>
		/// A provider over a new SqlConnection, which is the one object to dispose.
		/// </summary>
		public static IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			// The connection is not opened here; CreateCommand opens it on the first statement.
			SqlConnection connection = new SqlConnection(connectionString);
			objectsToDisposeOnDisconnect = new IDisposable[] { connection };
			return CreateProviderFromConnection(connection, autoCreateOption);
		}
		public static string GetConnectionString(string server, string database) {
			// GetConnectionString("srv", "db") gives XpoProvider=MSSqlServer;data
			// source=srv;integrated security=SSPI;initial catalog=db, with each part inserted as
			// given.
			return String.Format("XpoProvider={0};data source={1};integrated security=SSPI;initial catalog={2}", XpoProviderTypeString, server, database);
		}
		public static string GetConnectionString(string server, string userid, string password, string database) {
			return String.Format("XpoProvider={0};data source={1};user id={2};password={3};initial catalog={4}", XpoProviderTypeString, server, userid, password, database);
		}
		public IDbConnection Connection { get { return connection; } }
		public AutoCreateOption AutoCreateOption { get { return autoCreateOption; } }
		public string FormatTable(string tableName, string alias) {
			// FormatTable("buttons", "N0") gives [buttons] N0 and FormatColumn("Text", "N0") gives
			// N0.[Text]; a null or empty alias drops the alias part.
			return "[" + tableName + "]" + (String.IsNullOrEmpty(alias) ? String.Empty : " " + alias);
		}
		public string FormatColumn(string columnName, string alias) {
			return (String.IsNullOrEmpty(alias) ? String.Empty : alias + ".") + "[" + columnName + "]";
		}
		public string GetParameterName(int index) {
			// Index 0 gives @p0. CreateCommand names each parameter by its position in
			// Query.Parameters using the same rule, so the generated text and the bound values
			// line up.
			return "@p" + index;
		}
		IDbCommand CreateCommand(Query query) {
			if(connection.State != ConnectionState.Open) connection.Open();
			IDbCommand command = connection.CreateCommand();
			command.CommandText = query.Sql;
			for(int i = 0; i < query.Parameters.Count; i++) {
				IDbDataParameter parameter = command.CreateParameter();
				parameter.ParameterName = GetParameterName(i);
				// ADO.NET sends SQL NULL only for DBNull.Value, so a null value is swapped for it.
				parameter.Value = query.Parameters[i] ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			return command;
		}
		void Execute(string sql, params object[] parameters) {
			using(IDbCommand command = CreateCommand(new Query(sql, new List<object>(parameters))))
				command.ExecuteNonQuery();
		}
		object[][] Read(Query query) {
			List<object[]> rows = new List<object[]>();
			using(IDbCommand command = CreateCommand(query))
			using(IDataReader reader = command.ExecuteReader()) {
				while(reader.Read()) {
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					// The reverse mapping: DBNull in a result becomes null for the caller.
					rows.Add(Array.ConvertAll(row, value => value is DBNull ? null : value));
				}
			}
			return rows.ToArray();
		}
		/// <summary>
		/// GetSqlType indexes this array by the numeric value of ColumnType, and GetStorageTables
		/// maps back by position, so the order here fixes each column type's SQL type.
		/// </summary>
		static readonly string[] sqlTypes = { "bit", "int", "bigint", "float", "money", "datetime", "nvarchar(100)", "uniqueidentifier", "varbinary(max)" };
		static string GetSqlType(DBColumn column) {
			return sqlTypes[(int)column.ColumnType];
		}
		/// <summary>
		/// Creates missing tables and columns where AutoCreateOption allows it.
		/// </summary>
		public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) {
			bool canCreate = autoCreateOption == AutoCreateOption.DatabaseAndSchema || autoCreateOption == AutoCreateOption.SchemaOnly;
			for(int t = 0; t < tables.Length; t++) {
				DBTable table = tables[t];
				// GetStorageTables gives a table with no columns when it doesn't exist, so zero
				// columns is read as a missing table.
				DBTable stored = GetStorageTables(table.Name)[0];
				// Only the first table can end the call this way; a later missing table goes on to
				// be created or rejected.
				if(stored.Columns.Count == 0 && t == 0 && dontCreateIfFirstTableNotExist) return UpdateSchemaResult.FirstTableNotExists;
				List<DBColumn> missing = table.Columns.FindAll(column => !stored.Columns.Exists(have => String.Equals(have.Name, column.Name, StringComparison.OrdinalIgnoreCase)));
				if(missing.Count == 0) continue;
				if(!canCreate) throw new SchemaCorrectionNeededException("Table '" + table.Name + "' lacks column '" + missing[0].Name + "'");
				if(stored.Columns.Count == 0) {
					// Each column becomes [Name] type, plus identity when IsIdentity, plus not
					// null primary key when IsKey and null otherwise; the list is comma-joined
					// into one create table statement.
					List<string> columns = missing.ConvertAll(column => FormatColumn(column.Name, null) + " " + GetSqlType(column) + (column.IsIdentity ? " identity" : String.Empty) + (column.IsKey ? " not null primary key" : " null"));
					Execute("create table " + FormatTable(table.Name, null) + " (" + String.Join(",", columns) + ")");
				} else {
					// Columns added to an existing table are always nullable, whatever IsKey says,
					// so rows already stored get null.
					foreach(DBColumn column in missing)
						Execute("alter table " + FormatTable(table.Name, null) + " add " + FormatColumn(column.Name, null) + " " + GetSqlType(column) + " null");
				}
			}
			return UpdateSchemaResult.SchemaExists;
		}
		public SelectedData SelectData(params SelectStatement[] selects) {
			SelectStatementResult[] results = new SelectStatementResult[selects.Length];
			// Each statement gets a new generator, since a generator holds the parameter list of
			// the statement it is writing.
			for(int i = 0; i < selects.Length; i++)
				results[i] = new SelectStatementResult(Read(new SelectSqlGenerator(this).GenerateSql(selects[i])));
			return new SelectedData(results);
		}
		/// <summary>
		/// Runs the statements in order; an insert with an IdentityColumn reads the identity back.
		/// </summary>
		public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) {
			// Holds one identity per insert that names an IdentityColumn, in statement order;
			// other statements add nothing.
			List<object> identities = new List<object>();
			foreach(ModificationStatement statement in dmlStatements) {
				Query query = new ModificationSqlGenerator(this).GenerateSql(statement);
				InsertStatement insert = statement as InsertStatement;
				// SCOPE_IDENTITY runs in the same batch, so it returns this insert's identity
				// rather than one made by a trigger. Row 0, column 0 holds that value, which SQL
				// Server returns as numeric, so it arrives as decimal.
				if(insert != null && insert.IdentityColumn != null)
					identities.Add(Read(new Query(query.Sql + ";select SCOPE_IDENTITY()", query.Parameters))[0][0]);
				else
					using(IDbCommand command = CreateCommand(query)) command.ExecuteNonQuery();
			}
			return new ModificationResult(identities.ToArray());
		}
		public string[] GetStorageTablesList() {
			object[][] rows = Read(new Query("select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = @p0", new List<object> { "BASE TABLE" }));
			return Array.ConvertAll(rows, row => (string)row[0]);
		}
		/// <summary>
		/// The tables with the columns they have; a table that isn't there has none.
		/// </summary>
		public DBTable[] GetStorageTables(params string[] tables) {
			return Array.ConvertAll(tables, name => {
				DBTable table = new DBTable(name);
				foreach(object[] row in Read(new Query("select COLUMN_NAME, DATA_TYPE from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = @p0", new List<object> { name }))) {
					DBColumn column = new DBColumn();
					column.Name = (string)row[0];
					// DATA_TYPE carries no length, so the match is by prefix: nvarchar matches
					// nvarchar(100) and varbinary matches varbinary(max). A type not in the list
					// becomes String, and IsKey and IsIdentity stay unset.
					int type = Array.FindIndex(sqlTypes, sqlType => sqlType.StartsWith((string)row[1]));
					column.ColumnType = type < 0 ? DBColumnType.String : (DBColumnType)type;
					table.Columns.Add(column);
				}
				return table;
			});
		}
	}
}
