/*
 * Checks delayed, lazily loaded members of persistent objects. Document keeps Body and Title in
 * XPDelayedProperty fields it names itself, and keeps Author in a container held by the object's
 * custom property store. After a reload in a fresh session each of these must stay unloaded until
 * it is read, and a value set without reading it first must still be saved. MisnamedDocument
 * points Delayed at a field that does not exist, which must fail once an object of it is loaded.
 */
using DataStore;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Exceptions;
using DevExpress.Xpo.Helpers;
using Xunit;

namespace Tests {
	public class Document : XPObject {
		public Document(Session session) : base(session) { }
		/// <summary>
		/// The Delayed attribute on Body names this field as its container; the property only
		/// forwards to Value.
		/// </summary>
		public readonly XPDelayedProperty BodyValue = new XPDelayedProperty();
		public readonly XPDelayedProperty TitleValue = new XPDelayedProperty();
		[Delayed("BodyValue")]
		public string Body {
			get { return (string)BodyValue.Value; }
			set { BodyValue.Value = value; }
		}
		[Delayed("TitleValue")]
		public string Title {
			get { return (string)TitleValue.Value; }
			set { TitleValue.Value = value; }
		}
		/// <summary>
		/// With no field named, the container lives in the object's custom property store.
		/// </summary>
		public XPDelayedProperty AuthorValue {
			get { return (XPDelayedProperty)((IXPCustomPropertyStore)this).GetCustomPropertyValue(ClassInfo.GetMember("Author")); }
		}
		[Delayed]
		public Item Author {
			get { return (Item)AuthorValue.Value; }
			set { AuthorValue.Value = value; }
		}
	}

	public class MisnamedDocument : XPObject {
		public MisnamedDocument(Session session) : base(session) { }
		[Delayed("missing")]
		public string Body { get; set; }
	}

	public class DelayedTests {
		static Session NewSession(MemoryStore store) {
			return new Session(new SimpleDataLayer(store));
		}

		static Document Reload(MemoryStore store, Document document) {
			Session session = NewSession(store);
			return (Document)session.GetObjectByKey(session.GetClassInfo(typeof(Document)), document.Oid);
		}

		[Fact]
		public void DelayedMembersLoadOnFirstReadAndSaveWhenSet() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Session session = NewSession(store);
			Item author = new Item(session) { Name = "author" };
			Document document = new Document(session) { Body = "body", Title = "title", Author = author };
			document.Save();

			Document loaded = Reload(store, document);
			// Straight after GetObjectByKey, none of the three delayed values has been read.
			Assert.False(loaded.BodyValue.IsLoaded);
			Assert.False(loaded.TitleValue.IsLoaded);
			Assert.False(loaded.AuthorValue.IsLoaded);
			Assert.Equal("body", loaded.Body);
			// Reading only Body has also loaded Title, so one delayed read fetches the other
			// delayed members as well.
			Assert.True(loaded.TitleValue.IsLoaded);
			Assert.Equal("title", loaded.Title);
			Assert.Equal("author", loaded.Author.Name);
			// The loaded Author is the same instance the session hands out for that key, not a
			// separate copy.
			Assert.Same(loaded.Session.GetObjectByKey(loaded.Session.GetClassInfo(typeof(Item)), author.Oid), loaded.Author);

			Document unread = Reload(store, document);
			// Body is set on a fresh copy without reading it first; the reload below shows Body
			// changed while Title and Author keep their stored values.
			unread.Body = "changed";
			((System.ComponentModel.IEditableObject)unread).EndEdit();
			Document changed = Reload(store, document);
			Assert.Equal("changed", changed.Body);
			Assert.Equal("title", changed.Title);
			Assert.Equal(author.Oid, changed.Author.Oid);
		}

		[Fact]
		public void AFieldDelayedMemberChangedAfterTheFirstSaveIsSavedByEndEdit() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Document document = new Document(NewSession(store)) { Body = "body" };
			document.Save();
			// The object has been saved once already, and EndEdit alone must carry this later
			// change to the store.
			document.Body = "changed";
			((System.ComponentModel.IEditableObject)document).EndEdit();
			Assert.Equal("changed", Reload(store, document).Body);
		}

		[Fact]
		public void ADelayedMemberNamingAMissingFieldThrowsWhenItLoads() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			MisnamedDocument document = new MisnamedDocument(NewSession(store)) { Body = "body" };
			document.Save();
			Session other = NewSession(store);
			// Saving succeeded; the exception only comes when another session loads the object and
			// resolves the delayed member.
			Assert.Throws<PropertyMissingException>(() => other.GetObjectByKey(other.GetClassInfo(typeof(MisnamedDocument)), document.Oid));
		}
	}
}
