namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
	using DevExpress.Data.Filtering;
	/// <summary>
	/// Tells which state of the root's tables a node last saw: the root's age at that answer.
	/// Empty is the cookie of a node that has seen nothing yet.
	/// </summary>
	public class DataCacheCookie {
		public static readonly DataCacheCookie Empty = new DataCacheCookie(0);
		public readonly long Age;
		public DataCacheCookie(long age) {
			this.Age = age;
		}
	}
	/// <summary>
	/// What the root answers a node: a new cookie and the tables changed since the node's cookie.
	/// </summary>
	public class DataCacheResult {
		public DataCacheCookie Cookie;
		public string[] UpdatedTableAges;
	}
	public class DataCacheSelectDataResult : DataCacheResult {
		public SelectedData SelectedData;
	}
	public class DataCacheModificationResult : DataCacheResult {
		public ModificationResult ModificationResult;
	}
	public class DataCacheUpdateSchemaResult : DataCacheResult {
		public UpdateSchemaResult UpdateSchemaResult;
	}
	/// <summary>
	/// How a cache node talks to the cache root.
	/// </summary>
	public interface ICacheToCacheCommunicationCore {
		DataCacheModificationResult ModifyData(DataCacheCookie cookie, ModificationStatement[] dmlStatements);
		DataCacheResult NotifyDirtyTables(DataCacheCookie cookie, params string[] dirtyTablesNames);
		DataCacheResult ProcessCookie(DataCacheCookie cookie);
		DataCacheSelectDataResult SelectData(DataCacheCookie cookie, SelectStatement[] selects);
		DataCacheUpdateSchemaResult UpdateSchema(DataCacheCookie cookie, DBTable[] tables, bool dontCreateIfFirstTableNotExist);
	}
	/// <summary>
	/// Caches the select results of a store and forgets those of tables that change. Its age goes up
	/// with each change, and each table keeps the age of its last change.
	/// </summary>
	public class DataCacheRoot : ICacheToCacheCommunicationCore, IDataStoreSchemaExplorer {
		internal readonly IDataStore NestedDataStore;
		readonly SelectResultCache results = new SelectResultCache();
		readonly Dictionary<string, long> tableAges = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
		long age;
		public DataCacheRoot(IDataStore nestedDataStore) {
			this.NestedDataStore = nestedDataStore;
		}
		/// <summary>
		/// A new cookie and the tables changed since the one the node sent.
		/// </summary>
		T Answer<T>(T result, DataCacheCookie cookie) where T : DataCacheResult {
			result.Cookie = new DataCacheCookie(age);
			List<string> updated = new List<string>();
			foreach(KeyValuePair<string, long> table in tableAges)
				if(table.Value > cookie.Age) updated.Add(table.Key);
			result.UpdatedTableAges = updated.ToArray();
			return result;
		}
		void Touch(IEnumerable<string> tableNames) {
			age++;
			foreach(string tableName in tableNames) {
				tableAges[tableName] = age;
				results.Forget(tableName);
			}
		}
		public DataCacheModificationResult ModifyData(DataCacheCookie cookie, ModificationStatement[] dmlStatements) {
			lock(results) {
				DataCacheModificationResult result = new DataCacheModificationResult();
				try {
					result.ModificationResult = NestedDataStore.ModifyData(dmlStatements);
				} finally {
					Touch(Array.ConvertAll(dmlStatements, statement => statement.TableName));
				}
				return Answer(result, cookie);
			}
		}
		public DataCacheResult NotifyDirtyTables(DataCacheCookie cookie, params string[] dirtyTablesNames) {
			lock(results) {
				Touch(dirtyTablesNames);
				return Answer(new DataCacheResult(), cookie);
			}
		}
		public DataCacheResult ProcessCookie(DataCacheCookie cookie) {
			lock(results) {
				return Answer(new DataCacheResult(), cookie);
			}
		}
		public DataCacheSelectDataResult SelectData(DataCacheCookie cookie, SelectStatement[] selects) {
			lock(results) {
				DataCacheSelectDataResult result = new DataCacheSelectDataResult();
				result.SelectedData = results.Select(selects, select => NestedDataStore.SelectData(select).ResultSet[0]);
				return Answer(result, cookie);
			}
		}
		public DataCacheUpdateSchemaResult UpdateSchema(DataCacheCookie cookie, DBTable[] tables, bool dontCreateIfFirstTableNotExist) {
			lock(results) {
				DataCacheUpdateSchemaResult result = new DataCacheUpdateSchemaResult();
				result.UpdateSchemaResult = NestedDataStore.UpdateSchema(dontCreateIfFirstTableNotExist, tables);
				return Answer(result, cookie);
			}
		}
		IDataStoreSchemaExplorer Explorer {
			get {
				IDataStoreSchemaExplorer explorer = NestedDataStore as IDataStoreSchemaExplorer;
				if(explorer == null) throw new NotSupportedException("The nested store can't list its tables.");
				return explorer;
			}
		}
		public string[] GetStorageTablesList() {
			return Explorer.GetStorageTablesList();
		}
		public DBTable[] GetStorageTables(params string[] tables) {
			return Explorer.GetStorageTables(tables);
		}
	}
	/// <summary>
	/// Select results by the statement's content, each forgotten when the table it reads changes.
	/// </summary>
	class SelectResultCache {
		readonly Dictionary<string, KeyValuePair<string, SelectStatementResult>> results = new Dictionary<string, KeyValuePair<string, SelectStatementResult>>();
		static string GetKey(SelectStatement select) {
			List<string> parts = new List<string> { select.TableName, select.Alias, CriteriaOperator.ToString(select.Condition), CriteriaOperator.ToString(select.GroupCondition), select.TopSelectedRecords.ToString() };
			parts.AddRange(select.Operands.ConvertAll(CriteriaOperator.ToString));
			parts.Add("group by");
			parts.AddRange(select.GroupProperties.ConvertAll(CriteriaOperator.ToString));
			parts.Add("order by");
			parts.AddRange(select.SortProperties.ConvertAll(sort => CriteriaOperator.ToString(sort.Property) + " " + sort.Direction));
			return String.Join("\n", parts);
		}
		/// <summary>
		/// The results of the selects, asking select only for those not cached.
		/// </summary>
		public SelectedData Select(SelectStatement[] selects, Func<SelectStatement, SelectStatementResult> select) {
			SelectStatementResult[] resultSet = new SelectStatementResult[selects.Length];
			for(int i = 0; i < selects.Length; i++) {
				string key = GetKey(selects[i]);
				KeyValuePair<string, SelectStatementResult> cached;
				if(!results.TryGetValue(key, out cached)) {
					cached = new KeyValuePair<string, SelectStatementResult>(selects[i].TableName, select(selects[i]));
					results.Add(key, cached);
				}
				resultSet[i] = cached.Value;
			}
			return new SelectedData(resultSet);
		}
		public void Forget(string tableName) {
			foreach(KeyValuePair<string, KeyValuePair<string, SelectStatementResult>> entry in new List<KeyValuePair<string, KeyValuePair<string, SelectStatementResult>>>(results))
				if(String.Equals(entry.Value.Key, tableName, StringComparison.OrdinalIgnoreCase)) results.Remove(entry.Key);
		}
		public void Clear() {
			results.Clear();
		}
	}
	/// <summary>
	/// A store that answers from its own cache and checks it against the root once MaxCacheLatency
	/// has passed since its last contact (TimeSpan.Zero: on every call); its changes go to the root.
	/// </summary>
	public class DataCacheNode : IDataStore {
		public TimeSpan MaxCacheLatency;
		readonly ICacheToCacheCommunicationCore root;
		readonly SelectResultCache results = new SelectResultCache();
		readonly AutoCreateOption autoCreateOption;
		DataCacheCookie cookie = DataCacheCookie.Empty;
		DateTime lastContact = DateTime.MinValue;
		public DataCacheNode(ICacheToCacheCommunicationCore root) {
			this.root = root;
			DataCacheRoot cacheRoot = root as DataCacheRoot;
			this.autoCreateOption = cacheRoot == null ? AutoCreateOption.SchemaAlreadyExists : cacheRoot.NestedDataStore.AutoCreateOption;
		}
		public AutoCreateOption AutoCreateOption { get { return autoCreateOption; } }
		/// <summary>
		/// Whether the node keeps select results of its own.
		/// </summary>
		protected virtual bool KeepsResults { get { return true; } }
		/// <summary>
		/// Forgets what the root says changed (all after a first contact) and keeps its cookie.
		/// </summary>
		T Apply<T>(T result, DataCacheCookie sent) where T : DataCacheResult {
			if(ReferenceEquals(sent, DataCacheCookie.Empty)) results.Clear();
			else foreach(string tableName in result.UpdatedTableAges) results.Forget(tableName);
			cookie = result.Cookie;
			lastContact = DateTime.UtcNow;
			return result;
		}
		public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) {
			lock(results) {
				return Apply(root.UpdateSchema(cookie, tables, dontCreateIfFirstTableNotExist), cookie).UpdateSchemaResult;
			}
		}
		public SelectedData SelectData(params SelectStatement[] selects) {
			lock(results) {
				if(!KeepsResults) return Apply(root.SelectData(cookie, selects), cookie).SelectedData;
				if(DateTime.UtcNow - lastContact >= MaxCacheLatency) Apply(root.ProcessCookie(cookie), cookie);
				return results.Select(selects, select => Apply(root.SelectData(cookie, new SelectStatement[] { select }), cookie).SelectedData.ResultSet[0]);
			}
		}
		public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) {
			lock(results) {
				return Apply(root.ModifyData(cookie, dmlStatements), cookie).ModificationResult;
			}
		}
	}
	/// <summary>
	/// A node that keeps no cache of its own and lets the root's serve.
	/// </summary>
	public class DataCacheNodeLocal : DataCacheNode {
		public DataCacheNodeLocal(ICacheToCacheCommunicationCore root) : base(root) { }
		protected override bool KeepsResults { get { return false; } }
	}
}
