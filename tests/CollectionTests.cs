/*
 * Checks the one-to-many link between Owner and Part through the Owner-Parts collection, both when
 * code uses it directly and when Windows Forms data binding reaches it. The first test adds a
 * child through the owner's collection and commits it with EndEdit. It then reads the child back
 * in a second session on the same MemoryStore, deletes it and purges it. The second test binds an
 * XPCollection of owners and walks into Parts through ITypedList and a CurrencyManager. It adds a
 * part there, then removes an owner with DeleteObjectOnRemove set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DataStore;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Xunit;

namespace Tests {
	/// <summary>
	/// The one side of the link; Parts comes from GetCollection, and its Association name matches
	/// the one on Part.Owner, which pairs the two ends.
	/// </summary>
	public class Owner : XPObject {
		public Owner(Session session) : base(session) { }
		string name;
		public string Name {
			get { return name; }
			set { name = value; OnChanged("Name", null, value); }
		}
		[Association("Owner-Parts")]
		public XPCollection Parts { get { return GetCollection("Parts"); } }
	}

	public class Part : XPObject {
		public Part(Session session) : base(session) { }
		string label;
		public string Label {
			get { return label; }
			set { label = value; OnChanged("Label", null, value); }
		}
		Owner owner;
		[Association("Owner-Parts")]
		public Owner Owner {
			get { return owner; }
			set { owner = value; OnChanged("Owner", null, value); }
		}
	}

	public class CollectionTests {
		[Fact]
		public void AChildAddedThroughItsOwnersCollectionIsStoredReadBackDeletedAndPurged() {
			MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);
			Session session = new Session(new SimpleDataLayer(store));
			Owner owner = new Owner(session) { Name = "owner" };
			owner.Save();
			Part added = (Part)owner.Parts.AddNew();
			added.Label = "wheel";
			((IEditableObject)added).EndEdit();
			Assert.Same(owner, added.Owner);
			Assert.False(session.IsNewObject(added));

			// A separate session on the same store loads fresh objects, so what follows is checked
			// against stored rows, not the instances created above.
			Session other = new Session(new SimpleDataLayer(store));
			Owner loaded = (Owner)other.GetObjectByKey(other.GetClassInfo(typeof(Owner)), owner.Oid);
			Part part = (Part)Assert.Single(loaded.Parts.Cast<object>());
			Assert.Equal("wheel", part.Label);
			Assert.Same(loaded, part.Owner);

			List<ListChangedType> changes = new List<ListChangedType>();
			loaded.Parts.ListChanged += (sender, e) => changes.Add(e.ListChangedType);
			// Deleting the part takes it out of the owner's loaded Parts collection and raises
			// exactly one ItemDeleted there.
			part.Delete();
			Assert.True(part.IsDeleted);
			Assert.Empty(loaded.Parts);
			Assert.Equal(new[] { ListChangedType.ItemDeleted }, changes.ToArray());
			// With the fifth argument true, GetObjects also returns deleted rows, so the part
			// stays stored until PurgeDeletedObjects removes it.
			Assert.Single(other.GetObjects(other.GetClassInfo(typeof(Part)), null, null, 0, true, false).Cast<object>());
			other.PurgeDeletedObjects();
			Assert.Empty(other.GetObjects(other.GetClassInfo(typeof(Part)), null, null, 0, true, false).Cast<object>());
		}

		[Fact]
		public void BindingReachesTheChildrenThroughTheCollectionPropertyAndRemoveDeletes() {
			Session session = new Session(new SimpleDataLayer(new MemoryStore(AutoCreateOption.DatabaseAndSchema)));
			new Owner(session) { Name = "first" }.Save();
			new Owner(session) { Name = "second" }.Save();
			XPCollection owners = new XPCollection();
			// Between BeginInit and EndInit the collection stays empty even though Session and
			// ObjectType are already set.
			owners.BeginInit();
			owners.Session = session;
			owners.ObjectType = typeof(Owner);
			owners.DeleteObjectOnRemove = true;
			Assert.Empty(owners);
			owners.EndInit();

			PropertyDescriptorCollection properties = ((ITypedList)owners).GetItemProperties(null);
			Assert.Equal(new[] { "Oid", "Name", "GCRecord", "Parts" }, properties.Cast<PropertyDescriptor>().Select(p => p.Name));
			Assert.Equal(typeof(XPCollection), properties["Parts"].PropertyType);
			// Passing the Parts descriptor as the accessor path moves ITypedList one level down,
			// to Part's own members such as Label.
			PropertyDescriptor[] accessors = { properties["Parts"] };
			Assert.Equal("Parts", ((ITypedList)owners).GetListName(accessors));
			Assert.Contains("Label", ((ITypedList)owners).GetItemProperties(accessors).Cast<PropertyDescriptor>().Select(p => p.Name));

			BindingContext context = new BindingContext();
			// The data member Parts yields a CurrencyManager over the current owner's Parts, which
			// is the first owner here.
			CurrencyManager parts = (CurrencyManager)context[owners, "Parts"];
			Owner first = (Owner)owners[0];
			parts.AddNew();
			Part part = (Part)parts.Current;
			properties = parts.GetItemProperties();
			// Label is set through its descriptor as a bound control would set it, and
			// EndCurrentEdit commits the part under the first owner.
			properties["Label"].SetValue(part, "bolt");
			parts.EndCurrentEdit();
			Assert.Same(first, part.Owner);
			Assert.False(session.IsNewObject(part));

			// DeleteObjectOnRemove makes removing an owner from the list also delete the object.
			owners.Remove(first);
			Assert.True(first.IsDeleted);
			Assert.Equal("second", ((Owner)Assert.Single(owners.Cast<object>())).Name);
		}
	}
}
