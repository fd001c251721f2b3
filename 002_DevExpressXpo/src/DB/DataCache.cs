namespace DevExpress.Xpo.DB {
	using System;
	/// <summary>
	/// Tells which state of the root's tables a node last saw.
	/// </summary>
	public class DataCacheCookie {
		public static readonly DataCacheCookie Empty = new DataCacheCookie();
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
	/// Caches the select results of a store and forgets those of tables that change.
	/// </summary>
	public class DataCacheRoot : ICacheToCacheCommunicationCore, IDataStoreSchemaExplorer {
		public DataCacheRoot(IDataStore nestedDataStore) {
			throw new NotImplementedException();
		}
		public DataCacheModificationResult ModifyData(DataCacheCookie cookie, ModificationStatement[] dmlStatements) {
			throw new NotImplementedException();
		}
		public DataCacheResult NotifyDirtyTables(DataCacheCookie cookie, params string[] dirtyTablesNames) {
			throw new NotImplementedException();
		}
		public DataCacheResult ProcessCookie(DataCacheCookie cookie) {
			throw new NotImplementedException();
		}
		public DataCacheSelectDataResult SelectData(DataCacheCookie cookie, SelectStatement[] selects) {
			throw new NotImplementedException();
		}
		public DataCacheUpdateSchemaResult UpdateSchema(DataCacheCookie cookie, DBTable[] tables, bool dontCreateIfFirstTableNotExist) {
			throw new NotImplementedException();
		}
		public string[] GetStorageTablesList() {
			throw new NotImplementedException();
		}
		public DBTable[] GetStorageTables(params string[] tables) {
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// A store that answers from its own cache and checks it against the root once MaxCacheLatency
	/// has passed.
	/// </summary>
	public class DataCacheNode : IDataStore {
		public TimeSpan MaxCacheLatency;
		public DataCacheNode(ICacheToCacheCommunicationCore root) {
			throw new NotImplementedException();
		}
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
	}
	/// <summary>
	/// A node that keeps no cache of its own and lets the root's serve.
	/// </summary>
	public class DataCacheNodeLocal : DataCacheNode {
		public DataCacheNodeLocal(ICacheToCacheCommunicationCore root) : base(root) { }
	}
}
