/*
 * Covers basic persistence on MemoryStore: saving and reloading through a store file, a separate
 * key sequence for a derived class, and deferred deletion with purging. It also covers sorted and
 * top-limited queries, strong and weak object caches, DefaultSession's dictionary, and a store
 * that may not create its schema. Item, Customer and VipCustomer are the persistent classes, and
 * Item also serves the cache and delayed-member tests.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DataStore;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Xpo.Exceptions;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using Xunit;

namespace Tests {
	public class Item : XPObject {
		public Item(Session session) : base(session) { }
		string name;
		public string Name {
			get { return name; }
			set { name = value; OnChanged("Name", null, value); }
		}
		public int Count;
		public Item Parent;
	}

	public class Customer : XPObject {
		public Customer(Session session) : base(session) { }
		public string Name;
	}

	public class VipCustomer : Customer {
		public VipCustomer(Session session) : base(session) { }
	}

	public class PersistenceTests {
		static Session NewSession(IDataStore store) {
			return new Session(new SimpleDataLayer(store));
		}

		[Fact]
		public void ASavedObjectReadsBackInANewSessionFromTheStoreFile() {
			string path = Path.GetTempFileName();
			// GetTempFileName creates the file; deleting it lets the store start with no file, and
			// finally removes whatever the store wrote.
			File.Delete(path);
			try {
				Session session = NewSession(new MemoryStore(AutoCreateOption.DatabaseAndSchema, path));
				Item parent = new Item(session) { Name = "it's", Count = 3 };
				Item child = new Item(session) { Name = "child", Parent = parent };
				// Saving the child also saved its unsaved parent, as the next assertion shows.
				child.Save();
				Assert.False(session.IsNewObject(parent));

				// AutoCreateOption.None means this second store must find the schema and rows
				// already in the file.
				Session other = NewSession(new MemoryStore(AutoCreateOption.None, path));
				Item loaded = (Item)other.GetObjectByKey(other.GetClassInfo(typeof(Item)), child.Oid);
				Assert.Equal("child", loaded.Name);
				Assert.Equal(parent.Oid, loaded.Parent.Oid);
				Assert.Equal("it's", loaded.Parent.Name);
				Assert.Equal(3, loaded.Parent.Count);
				// The literal doubles its quote and differs in case, so the apostrophe survives
				// the round trip and the match ignores case.
				Assert.Same(loaded.Parent, other.FindObject(typeof(Item), CriteriaOperator.Parse("[Name] = 'IT''S'")));
			} finally {
				File.Delete(path);
			}
		}

		[Fact]
		public void ADerivedClassKeepsAnIdSpaceOfItsOwn() {
			IDataStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Session session = NewSession(store);
			new Customer(session) { Name = "plain" }.Save();
			new VipCustomer(session) { Name = "vip" }.Save();

			Session other = NewSession(store);
			// Both objects have key 1, because each class keeps its own key counter.
			Assert.Equal("plain", Assert.IsType<Customer>(other.GetObjectByKey(other.GetClassInfo(typeof(Customer)), 1)).Name);
			Assert.Equal("vip", Assert.IsType<VipCustomer>(other.GetObjectByKey(other.GetClassInfo(typeof(VipCustomer)), 1)).Name);
		}

		[Fact]
		public void DeletedObjectsAreHiddenUntilPurged() {
			Session session = NewSession(new MemoryStore(AutoCreateOption.DatabaseAndSchema));
			XPClassInfo classInfo = session.GetClassInfo(typeof(Item));
			Item kept = new Item(session) { Name = "kept" };
			kept.Save();
			Item deleted = new Item(session) { Name = "deleted" };
			deleted.Save();
			deleted.Delete();
			Assert.True(deleted.IsDeleted);
			Assert.False(kept.IsDeleted);
			// With the fifth argument false, deleted rows are hidden; with it true they are
			// included, which gives 2 until the purge.
			Assert.Equal(new object[] { kept }, session.GetObjects(classInfo, null, null, 0, false, false).Cast<object>());
			Assert.Equal(2, session.GetObjects(classInfo, null, null, 0, true, false).Count);
			session.PurgeDeletedObjects();
			Assert.Equal(new object[] { kept }, session.GetObjects(classInfo, null, null, 0, true, false).Cast<object>());
		}

		[Fact]
		public void GetObjectsSortsAndTakesTheTop() {
			Session session = NewSession(new MemoryStore(AutoCreateOption.DatabaseAndSchema));
			foreach(int count in new[] { 2, 5, 1, 4 })
				new Item(session) { Name = count % 2 == 0 ? "even" : "odd", Count = count }.Save();
			SortingCollection sorting = new SortingCollection();
			sorting.Add(new SortProperty("[Name]", SortingDirection.Ascending));
			sorting.Add(new SortProperty("[Count]", SortingDirection.Descending));
			// Counts 2, 5, 1, 4 become even 2, odd 5, odd 1, even 4; [Count] > 1 drops 1; Name
			// ascending then Count descending gives even 4, even 2, odd 5; top 2 keeps 4 and 2.
			ICollection result = session.GetObjects(session.GetClassInfo(typeof(Item)), CriteriaOperator.Parse("[Count] > 1"), sorting, 2, false, false);
			Assert.Equal(new[] { 4, 2 }, result.Cast<Item>().Select(i => i.Count));
		}

		[Fact]
		public void AStrongCacheRefusesASecondObjectUnderOneId() {
			Session session = NewSession(new MemoryStore(AutoCreateOption.DatabaseAndSchema));
			StrongObjectCache cache = new StrongObjectCache(session.Dictionary);
			cache.Add(new Item(session), 1);
			Assert.Throws<ObjectCacheException>(() => cache.Add(new Item(session), 1));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AddUnreferenced(ObjectCache cache, Session session) {
			cache.Add(new Item(session), 1);
		}

		[Fact]
		public void AWeakCacheDropsCollectedObjectsOnceACollectionHasRun() {
			Session session = NewSession(new MemoryStore(AutoCreateOption.DatabaseAndSchema));
			XPClassInfo classInfo = session.GetClassInfo(typeof(Item));
			WeakObjectCache cache = new WeakObjectCache(session.Dictionary);
			AddUnreferenced(cache, session);
			Assert.Single(cache.GetObjects(classInfo));
			// Several rounds of collection with pending finalizers give the Item every chance to
			// be freed before Compact drops dead entries.
			for(int i = 0; i < 3; i++) {
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			cache.Compact();
			Assert.Empty(cache.GetObjects(classInfo));
		}

		[Fact]
		public void DefaultSessionBuildsItsDictionaryOnce() {
			DefaultSession session = new DefaultSession(null);
			XPDictionary dictionary = session.Dictionary;
			// Two reads of Dictionary return the same instance, and it already knows Item.
			Assert.Same(dictionary, session.Dictionary);
			Assert.Equal(typeof(Item), dictionary.GetClassInfo(typeof(Item)).ClassType);
		}

		[Fact]
		public void AStoreThatMayNotChangeItsSchemaRefusesAMissingTable() {
			Session session = NewSession(new MemoryStore(AutoCreateOption.SchemaAlreadyExists));
			// SchemaAlreadyExists forbids creating the Item table, so the first save throws
			// instead.
			Assert.Throws<SchemaCorrectionNeededException>(() => new Item(session).Save());
		}
	}
}
