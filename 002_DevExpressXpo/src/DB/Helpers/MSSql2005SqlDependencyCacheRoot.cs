/*
 * Puts SQL Server query notifications in front of an XPO cache root, so that a change made to a
 * table outside the cache marks that table dirty. Selects go through ExtendAgeTrackers, which
 * keeps one SqlDependency per table. Each one watches every column that any select has read from
 * that table. Every other call first runs ProcessPossibleAging, which reports the tables whose
 * dependency fired to the inner root and drops their trackers. The Infos map is shared by both
 * paths and guarded by a lock on itself. The string factories build the chain in this order: an
 * MSSqlConnectionProvider, a DataCacheRoot, this wrapper, then a cache node.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;

namespace DevExpress.Xpo.DB.Helpers {
	public class MSSql2005SqlDependencyCacheRoot : ICacheToCacheCommunicationCore, IDataStoreSchemaExplorer, IDisposable {
		public static string XpoProviderTypeString_CacheRoot = "MSSqlServer2005CacheRoot";
		public static string XpoProviderTypeString_WithCache = "MSSqlServer2005WithCache";
		/// <summary>
		/// Tracking state for one table: the columns read so far and the dependency that currently
		/// covers them.
		/// </summary>
		class TableInfo {
			public readonly string TableName;
			public SqlDependency Dependency;
			/// <summary>
			/// Used as a set: each key is stored as its own value.
			/// </summary>
			public readonly Dictionary<string, object> TrackedColumns = new Dictionary<string, object>();
			public TableInfo(string tableName) {
				this.TableName = tableName;
			}
		}
		/// <summary>
		/// Runs once before the type is first used, and registers both provider keys with their
		/// string factories and factory classes.
		/// </summary>
		static MSSql2005SqlDependencyCacheRoot() {
			DataStoreBase.RegisterDataStoreProvider(XpoProviderTypeString_CacheRoot, new DataStoreCreationFromStringDelegate(CreateProviderFromString_CacheRoot));
			DataStoreBase.RegisterDataStoreProvider(XpoProviderTypeString_WithCache, new DataStoreCreationFromStringDelegate(CreateProviderFromString_WithCache));
			DataStoreBase.RegisterFactory(new MSSqlServer2005CacheRootProviderFactory());
			DataStoreBase.RegisterFactory(new MSSqlServer2005WithCacheProviderFactory());
		}
		/// <summary>
		/// Has an empty body: calling it only makes sure the static constructor has run.
		/// </summary>
		public static void Register() { }
		public static IDataStore CreateProviderFromString_WithCache(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			ICacheToCacheCommunicationCore root = CreateSqlDependencyCacheRoot(connectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
			DataCacheNode result = new DataCacheNode(root);
			result.MaxCacheLatency = TimeSpan.Zero;
			return result;
		}
		public static IDataStore CreateProviderFromString_CacheRoot(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			ICacheToCacheCommunicationCore root = CreateSqlDependencyCacheRoot(connectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
			// Same chain as the WithCache variant, except that the top node is a
			// DataCacheNodeLocal.
			DataCacheNode result = new DataCacheNodeLocal(root);
			result.MaxCacheLatency = TimeSpan.Zero;
			return result;
		}
		protected readonly ICacheToCacheCommunicationCore Root;
		protected readonly SqlConnection Connection;
		protected readonly ISqlGeneratorFormatter SqlFormatter;
		Dictionary<string, TableInfo> Infos = new Dictionary<string, TableInfo>();
		protected MSSql2005SqlDependencyCacheRoot(ICacheToCacheCommunicationCore root, SqlConnection connection, ISqlGeneratorFormatter formatter) {
			this.Root = root;
			this.Connection = connection;
			this.SqlFormatter = formatter;
			// Starts the notification listener for this connection string. It must run before any
			// SqlDependency is created in ExtendAgeTrackers, and Dispose stops it.
			System.Data.SqlClient.SqlDependency.Start(this.Connection.ConnectionString);
		}
		public static ICacheToCacheCommunicationCore CreateSqlDependencyCacheRoot(IDataStore nonCachedProvider, SqlConnection connection, ISqlGeneratorFormatter formatter, out IDisposable[] objectsToDisposeOnDisconnect) {
			MSSql2005SqlDependencyCacheRoot root = new MSSql2005SqlDependencyCacheRoot(new DataCacheRoot(nonCachedProvider), connection, formatter);
			// Only the wrapper is listed here; the caller owns the connection and the provider it
			// was given.
			objectsToDisposeOnDisconnect = new IDisposable[] { root, };
			return root;
		}
		public static ICacheToCacheCommunicationCore CreateSqlDependencyCacheRoot(MSSqlConnectionProvider nonCachedProvider, out IDisposable[] objectsToDisposeOnDisconnect) {
			// The provider serves as both the uncached store and the SQL formatter. The cast
			// throws if its connection is not a SqlConnection.
			return CreateSqlDependencyCacheRoot(nonCachedProvider, (SqlConnection)nonCachedProvider.Connection, nonCachedProvider, out objectsToDisposeOnDisconnect);
		}
		public static ICacheToCacheCommunicationCore CreateSqlDependencyCacheRoot(string sqlConnectionConnectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			IDisposable[] localDisposables;
			MSSqlConnectionProvider localConnection = (MSSqlConnectionProvider)MSSqlConnectionProvider.CreateProviderFromString(sqlConnectionConnectionString, autoCreateOption, out localDisposables);
			IDisposable[] providerDisposables;
			ICacheToCacheCommunicationCore provider = CreateSqlDependencyCacheRoot(localConnection, out providerDisposables);
			// The provider's disposables come first and the wrapper last, so the caller that
			// disconnects releases all of them.
			List<IDisposable> disposables = new List<IDisposable>();
			disposables.AddRange(localDisposables);
			disposables.AddRange(providerDisposables);
			objectsToDisposeOnDisconnect = disposables.ToArray();
			return provider;
		}
		public DataCacheModificationResult ModifyData(DataCacheCookie cookie, ModificationStatement[] dmlStatements) {
			ProcessPossibleAging();
			return Root.ModifyData(cookie, dmlStatements);
		}
		public DataCacheResult NotifyDirtyTables(DataCacheCookie cookie, params string[] dirtyTablesNames) {
			ProcessPossibleAging();
			return Root.NotifyDirtyTables(cookie, dirtyTablesNames);
		}
		public DataCacheResult ProcessCookie(DataCacheCookie cookie) {
			ProcessPossibleAging();
			return Root.ProcessCookie(cookie);
		}
		public DataCacheSelectDataResult SelectData(DataCacheCookie cookie, SelectStatement[] selects) {
			// Selects add trackers rather than calling aging directly; ExtendAgeTrackers runs the
			// aging step itself, inside its lock.
			ExtendAgeTrackers(selects);
			return Root.SelectData(cookie, selects);
		}
		public DataCacheUpdateSchemaResult UpdateSchema(DataCacheCookie cookie, DBTable[] tables, bool dontCreateIfFirstTableNotExist) {
			ProcessPossibleAging();
			return Root.UpdateSchema(cookie, tables, dontCreateIfFirstTableNotExist);
		}
		DBTable[] IDataStoreSchemaExplorer.GetStorageTables(params string[] tables) {
			// The cast throws if Root does not implement IDataStoreSchemaExplorer.
			return ((IDataStoreSchemaExplorer)Root).GetStorageTables(tables);
		}
		string[] IDataStoreSchemaExplorer.GetStorageTablesList() {
			return ((IDataStoreSchemaExplorer)Root).GetStorageTablesList();
		}
		protected void ProcessPossibleAging() {
			lock (Infos) {
				List<string> agedTables = new List<string>();
				// Loops over a copy because matching entries are removed inside the loop.
				foreach (TableInfo info in new List<TableInfo>(Infos.Values)) {
					// Removing a fired table means the next select on it builds a new TableInfo,
					// so its tracked columns start empty again.
					if (info.Dependency.HasChanges) {
						agedTables.Add(info.TableName);
						Infos.Remove(info.TableName);
					}
				}
				if (agedTables.Count > 0) {
					PerformanceCounters.MSSql2005CacheRootDependencyTriggered.Increment(agedTables.Count);
					Root.NotifyDirtyTables(DataCacheCookie.Empty, agedTables.ToArray());
				}
			}
		}
		protected void ExtendAgeTrackers(SelectStatement[] selects) {
			lock (Infos) {
				// Monitor locks are reentrant, so the nested lock taken in ProcessPossibleAging
				// does not deadlock.
				ProcessPossibleAging();
				Dictionary<string, Dictionary<string, object>> tableColumns = BaseStatement.GetTablesColumns(selects);
				const string alias = "Zzz";
				foreach (string tableName in tableColumns.Keys) {
					TableInfo info;
					if (!Infos.TryGetValue(tableName, out info)) {
						info = new TableInfo(tableName);
						Infos.Add(tableName, info);
					}
					// Example: tracked {x} and a select reads {x, y}. Then y is added and a new
					// dependency covering x and y replaces the old one. If the select reads only x
					// and a dependency already exists, no command is sent.
					bool newTrackedColumns = false;
					foreach (string column in tableColumns[tableName].Keys) {
						if (!info.TrackedColumns.ContainsKey(column)) {
							info.TrackedColumns.Add(column, column);
							newTrackedColumns = true;
						}
					}
					// Dependency is null only for a TableInfo created just above.
					if (newTrackedColumns || info.Dependency == null) {
						SelectStatement st = new SelectStatement();
						st.Alias = alias;
						st.TableName = tableName;
						foreach (string column in info.TrackedColumns.Keys) {
							st.Operands.Add(new QueryOperand(column, alias));
						}
						SelectSqlGenerator gen = new SelectSqlGenerator(SqlFormatter);
						DevExpress.Xpo.DB.Query query = gen.GenerateSql(st);
						SqlCommand cmd = Connection.CreateCommand();
						try {
							cmd.CommandText = query.Sql;
							// The dependency has to be attached before the command runs, so that
							// the execution registers the notification.
							info.Dependency = new SqlDependency(cmd);
							// The select runs only to register the subscription; no rows are read.
							cmd.ExecuteNonQuery();
							PerformanceCounters.MSSql2005CacheRootDependencyEstablished.Increment();
						} finally {
							if (cmd != null) {
								cmd.Dispose();
							}
						}
					}
				}
			}
		}
		void IDisposable.Dispose() {
			// Stops the listener that the constructor started.
			System.Data.SqlClient.SqlDependency.Stop(this.Connection.ConnectionString);
		}
	}
}
