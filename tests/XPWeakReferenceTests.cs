/*
 * Exercises XPWeakReference and XPObjectTypesManager over MemoryStore. Records saved through one
 * session are read back through a second session on the same store, so nothing comes from the
 * first session's cache. The concurrency test wraps the store in DataCacheTests.CountingStore,
 * whose BeforeSelect hook starts a second thread exactly while the manager is querying. It then
 * checks that both threads agree on what the manager returns. The last tests check that keys
 * survive a round trip through their text form and that malformed text is rejected.
 */
using System;
using System.Threading;
using DataStore;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Exceptions;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using Xunit;

namespace Tests {
	public class XPWeakReferenceTests {
		[Fact]
		public void AWeakReferenceSavedAndReadBackInANewSessionGivesItsTarget() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Session session = new Session(new SimpleDataLayer(store));
			Item target = new Item(session) { Name = "target" };
			target.Save();
			XPWeakReference reference = new XPWeakReference(session, target);
			reference.Save();
			// TargetType holds the type record of the target's class.
			Assert.Same(session.GetObjectType(target), reference.GetMemberValue("TargetType"));

			Session other = new Session(new SimpleDataLayer(store));
			XPWeakReference loaded = (XPWeakReference)other.GetObjectByKey(other.GetClassInfo(typeof(XPWeakReference)), reference.Oid);
			Assert.True(loaded.IsAlive);
			Assert.Same(other.GetObjectByKey(other.GetClassInfo(typeof(Item)), target.Oid), loaded.Target);
			// Assigning a new, unsaved item throws ArgumentException.
			Assert.Throws<ArgumentException>(() => loaded.Target = new Item(other));
		}

		[Fact]
		public void TheTypesManagerFindsRecordsThatAnotherSessionSavedAndRefusesUnknownIds() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Session session = new Session(new SimpleDataLayer(store));
			XPObjectType saved = session.GetObjectType(new Item(session));
			// GetObjectType saves the class's type record at once, so it is no longer new.
			Assert.False(session.IsNewObject(saved));

			Session other = new Session(new SimpleDataLayer(store));
			XPObjectTypesManager manager = new XPObjectTypesManager(other);
			XPClassInfo itemClass = other.GetClassInfo(typeof(Item));
			Assert.Equal(saved.Oid, ((XPObjectType)manager.AllTypes[itemClass]).Oid);
			Assert.Same(itemClass, manager.GetObjectType(saved.Oid).TypeClassInfo);
			// An Oid with no record (here 100 past the saved one) throws TypeNotFoundException.
			Assert.Throws<TypeNotFoundException>(() => manager.GetObjectType(saved.Oid + 100));
		}

		/// <summary>
		/// Runs the call on a thread of its own, and returns once the call has ended or waits.
		/// </summary>
		static Thread Start(Action call) {
			Thread thread = new Thread(() => call());
			thread.Start();
			DateTime limit = DateTime.Now.AddSeconds(5);
			while((thread.ThreadState & (ThreadState.WaitSleepJoin | ThreadState.Stopped)) == 0 && DateTime.Now < limit) Thread.Sleep(10);
			return thread;
		}

		[Fact]
		public void ThreadsThatAskTheTypesManagerAtOnceGetTheWholeRegistryAndOneRecordAClass() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Session session = new Session(new SimpleDataLayer(store));
			session.GetObjectType(new Item(session));
			DataCacheTests.CountingStore counting = new DataCacheTests.CountingStore(store);
			Session other = new Session(new SimpleDataLayer(counting));
			XPObjectTypesManager manager = new XPObjectTypesManager(other);
			XPClassInfo itemClass = other.GetClassInfo(typeof(Item));
			bool registered = false;
			Thread thread = null;
			// The registry's own select: the other thread asks while this one fills the registry.
			counting.BeforeSelect = () => thread = Start(() => registered = manager.AllTypes.Contains(itemClass));
			manager.EnsureIsTypedObjectValid();
			// Joining before the assertion ensures registered has its final value.
			thread.Join();
			Assert.True(registered);

			// Both threads miss a class that has no record yet; the one that waited gets the record made.
			XPClassInfo customerClass = other.GetClassInfo(typeof(Customer));
			XPObjectType waited = null;
			Exception error = null;
			counting.BeforeSelect = () => thread = Start(() => {
				try { waited = manager.GetObjectType(customerClass); } catch(Exception e) { error = e; }
			});
			XPObjectType made = manager.GetObjectType(customerClass);
			thread.Join();
			Assert.Null(error);
			// Same instance from both threads means only one type record was made for the class.
			Assert.Same(made, waited);
		}

		[Fact]
		public void KeysRoundTripThroughTheirText() {
			Guid guid = Guid.NewGuid();
			IdList composite = new IdList(new object[] { 7, "it's", guid });
			// The text is the bracketed type name followed by the value in quotes.
			Assert.Equal("[Int32]'5'", XPWeakReference.KeyToString(5));
			Assert.Equal(5, XPWeakReference.StringToKey(XPWeakReference.KeyToString(5)));
			Assert.Equal(guid, XPWeakReference.StringToKey(XPWeakReference.KeyToString(guid)));
			Assert.Equal("it's", XPWeakReference.StringToKey(XPWeakReference.KeyToString("it's")));
			// Composite keys round trip as IdList, with an apostrophe inside a part surviving.
			Assert.Equal(composite, XPWeakReference.StringToKey(XPWeakReference.KeyToString(composite)));
		}

		[Theory]
		[InlineData("'5'")]
		[InlineData("[Int32]")]
		[InlineData("[Int32]'5'[Int32]'6'")]
		[InlineData("[Int32]'5',")]
		public void TextThatBreaksThePairFormatThrows(string text) {
			// The cases are a missing type, a missing value, two pairs and a trailing comma.
			Assert.Throws<ArgumentException>(() => XPWeakReference.StringToKey(text));
		}
	}
}
