/*
 * Tests the data-cache chain, where a DataCacheRoot wraps a store and DataCacheNode or
 * DataCacheNodeLocal instances answer selects through it beneath SimpleDataLayer sessions.
 * CountingStore sits under the root to count the selects that get past the cache. The tests check
 * that a repeated select is served from the cache and that MaxCacheLatency decides how long a node
 * keeps cached results after another node writes. They also check that selects differing only in
 * byte-array parameters are kept apart, that NotifyDirtyTables forces a reread, and which columns
 * GetTablesColumns reports.
 */
using System;
using System.Linq;
using DataStore;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Xunit;

namespace Tests {
	public class Blob : XPObject {
		public Blob(Session session) : base(session) { }
		public byte[] Data;
	}

	public class DataCacheTests {
		/// <summary>
		/// Counts the selects that reach the store, and runs BeforeSelect, once, before the next one.
		/// </summary>
		internal class CountingStore : IDataStore {
			readonly IDataStore store;
			public int Selects;
			public Action BeforeSelect;
			public CountingStore(IDataStore store) { this.store = store; }
			public AutoCreateOption AutoCreateOption { get { return store.AutoCreateOption; } }
			public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) { return store.UpdateSchema(dontCreateIfFirstTableNotExist, tables); }
			public SelectedData SelectData(params SelectStatement[] selects) {
				// BeforeSelect is cleared before it runs, so it fires at most once per assignment,
				// and a hook that issues its own select does not trigger itself again.
				Action before = BeforeSelect;
				BeforeSelect = null;
				if(before != null) before();
				Selects++;
				return store.SelectData(selects);
			}
			public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) { return store.ModifyData(dmlStatements); }
		}

		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test starts from an
		/// empty MemoryStore.
		/// </summary>
		readonly MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);

		/// <summary>
		/// Through a new session on the node's one data layer, which updates the schema only once.
		/// </summary>
		static string[] Names(IDataLayer node) {
			Session session = new Session(node);
			// The names are sorted so the assertions do not depend on the order in which the store
			// returns rows.
			return session.GetObjects(session.GetClassInfo(typeof(Item)), null, null, 0, false, false).Cast<Item>().Select(i => i.Name).OrderBy(n => n).ToArray();
		}

		static void Add(IDataLayer node, string name) {
			new Item(new Session(node)) { Name = name }.Save();
		}

		[Fact]
		public void ARepeatedSelectIsAnsweredFromTheCache() {
			CountingStore counting = new CountingStore(store);
			// A one-hour MaxCacheLatency lets the node reuse its result for the second Names call.
			DataCacheNode cache = new DataCacheNode(new DataCacheRoot(counting)) { MaxCacheLatency = TimeSpan.FromHours(1) };
			IDataLayer node = new SimpleDataLayer(cache);
			Add(node, "first");
			Assert.Equal(new[] { "first" }, Names(node));
			// The count is taken after the first read, so the next comparison measures only the
			// repeated query, which must add no select.
			int selects = counting.Selects;
			Assert.Equal(new[] { "first" }, Names(node));
			Assert.Equal(selects, counting.Selects);
			Assert.Equal(AutoCreateOption.DatabaseAndSchema, cache.AutoCreateOption);
		}

		[Fact]
		public void AChangeThroughAnotherNodeIsSeenOnceTheLatencyHasPassed() {
			DataCacheRoot root = new DataCacheRoot(store);
			IDataLayer current = new SimpleDataLayer(new DataCacheNode(root));
			// Both nodes share one root; current keeps the default latency, and patient may serve
			// cached results for an hour.
			IDataLayer patient = new SimpleDataLayer(new DataCacheNode(root) { MaxCacheLatency = TimeSpan.FromHours(1) });
			Add(current, "first");
			Assert.Equal(new[] { "first" }, Names(current));
			Assert.Equal(new[] { "first" }, Names(patient));
			// The write goes through a third node, so neither reader made it; current sees it at
			// once, while patient still returns its cached row.
			Add(new SimpleDataLayer(new DataCacheNode(root)), "second");
			Assert.Equal(new[] { "first", "second" }, Names(current));
			Assert.Equal(new[] { "first" }, Names(patient));
		}

		[Fact]
		public void SelectsByDifferentBytesAreCachedApart() {
			Session session = new Session(new SimpleDataLayer(new DataCacheNode(new DataCacheRoot(store)) { MaxCacheLatency = TimeSpan.FromHours(1) }));
			Blob[] blobs = { new Blob(session) { Data = new byte[] { 1, 2, 3 } }, new Blob(session) { Data = new byte[] { 9, 9, 9 } } };
			foreach(Blob blob in blobs)
				blob.Save();
			// The stand-in evaluator matches an array by reference, so each select names the saved one.
			foreach(Blob blob in blobs)
				Assert.Same(blob, session.FindObject(typeof(Blob), new BinaryOperator("Data", blob.Data)));
		}

		[Fact]
		public void TablesReportedDirtyAreReadAgain() {
			DataCacheRoot root = new DataCacheRoot(store);
			IDataLayer node = new SimpleDataLayer(new DataCacheNode(root));
			IDataLayer local = new SimpleDataLayer(new DataCacheNodeLocal(root));
			Add(node, "first");
			Assert.Equal(new[] { "first" }, Names(node));
			Assert.Equal(new[] { "first" }, Names(local));
			// Writing straight to the store bypasses the root, so both caches keep returning the
			// old rows until the root is told the Item table is dirty.
			Add(new SimpleDataLayer(store), "direct");
			Assert.Equal(new[] { "first" }, Names(node));
			Assert.Equal(new[] { "first" }, Names(local));
			root.NotifyDirtyTables(DataCacheCookie.Empty, "Item");
			Assert.Equal(new[] { "direct", "first" }, Names(node));
			Assert.Equal(new[] { "direct", "first" }, Names(local));
		}

		[Fact]
		public void GetTablesColumnsListsTheColumnsASelectReadsThroughItsAlias() {
			SelectStatement select = new SelectStatement { TableName = "Item", Alias = "N0" };
			select.Operands.Add(new QueryOperand("Name", "N0"));
			// The condition also names a column Other under alias N1; the select's alias is N0, so
			// Other is not counted toward Item.
			select.Condition = new BinaryOperator(new QueryOperand("Count", "N0"), new OperandValue(1), BinaryOperatorType.Greater) & new QueryOperand("Other", "N1").IsNull();
			select.SortProperties.Add(new SortingColumn(new QueryOperand("Parent", "N0"), SortingDirection.Descending));
			// Columns are gathered from operands, condition and sort properties alike, giving
			// Name, Count and Parent for Item.
			Assert.Equal(new[] { "Count", "Name", "Parent" }, BaseStatement.GetTablesColumns(select)["Item"].Keys.OrderBy(c => c));
		}
	}
}
