namespace DevExpress.Xpo {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// The objects of a class that match the criteria, loaded from the session on first use, in the
	/// order the store gives them; nothing loads between BeginInit and EndInit. Once loaded it is
	/// one of the session's collections, which Session.Delete tells of a deleted object.
	/// </summary>
	public class XPCollection : XPBaseCollection, IBindingList, ITypedList, ISupportInitialize, IObjectChange, IXPClassInfoProvider {
		Session session;
		Type objectType;
		XPClassInfo objectClassInfo;
		readonly CriteriaOperator criteria;
		readonly XPBaseObject associationOwner;
		readonly XPMemberInfo associationReference;
		bool selectDeleted;
		bool initializing;
		ArrayList objects;
		public event ListChangedEventHandler ListChanged;
		/// <summary>
		/// A collection of the default session until Session is set.
		/// </summary>
		public XPCollection() { }
		public XPCollection(Session session, XPClassInfo objectClassInfo, CriteriaOperator criteria) {
			this.session = session;
			this.objectClassInfo = objectClassInfo;
			this.criteria = criteria;
		}
		/// <summary>
		/// An association's collection: the objects whose reference points to the owner.
		/// </summary>
		internal XPCollection(XPBaseObject owner, XPMemberInfo reference) : this(owner.Session, reference.Owner, new BinaryOperator(reference.Name, owner)) {
			this.associationOwner = owner;
			this.associationReference = reference;
		}
		public Session Session {
			get { return session ?? Session.DefaultSession; }
			set {
				session = value;
				Reload();
			}
		}
		public Type ObjectType {
			get { return ClassInfo == null ? null : ClassInfo.ClassType; }
			set {
				objectType = value;
				objectClassInfo = null;
				Reload();
			}
		}
		public XPClassInfo ClassInfo {
			get { return objectClassInfo ?? (objectType == null ? null : Session.GetClassInfo(objectType)); }
		}
		public XPDictionary Dictionary { get { return Session.Dictionary; } }
		public bool DeleteObjectOnRemove { get; set; }
		/// <summary>
		/// Whether objects marked deleted are loaded too.
		/// </summary>
		public bool SelectDeleted {
			get { return selectDeleted; }
			set {
				selectDeleted = value;
				Reload();
			}
		}
		IList Objects {
			get {
				if(objects != null) return objects;
				if(initializing || ClassInfo == null) return ArrayList.ReadOnly(new ArrayList());
				objects = new ArrayList(Session.GetObjects(ClassInfo, criteria, null, 0, SelectDeleted, false));
				if(!Session.Cache.collections.Contains(this)) Session.Cache.collections.Add(this);
				return objects;
			}
		}
		void Reload() {
			if(objects == null) return;
			objects = null;
			OnListChanged(ListChangedType.Reset, -1);
		}
		void OnListChanged(ListChangedType type, int index) {
			if(ListChanged != null) ListChanged(this, new ListChangedEventArgs(type, index));
		}
		public int Count { get { return Objects.Count; } }
		public object this[int index] {
			get { return Objects[index]; }
			set { throw new NotSupportedException(); }
		}
		/// <summary>
		/// A new object of the collection's class in its session; in an association's collection its
		/// reference points to the owner.
		/// </summary>
		public object AddNew() {
			object theObject = Session.CreateObject(ClassInfo);
			if(associationReference != null) associationReference.SetValue(theObject, associationOwner);
			Add(theObject);
			return theObject;
		}
		public int Add(object value) {
			int index = Objects.Add(value);
			OnListChanged(ListChangedType.ItemAdded, index);
			return index;
		}
		/// <summary>
		/// Takes the object out of the list; with DeleteObjectOnRemove it is deleted too.
		/// </summary>
		public void Remove(object value) {
			if(!Objects.Contains(value)) return;
			if(DeleteObjectOnRemove) Session.Delete(value);
			Drop(value);
		}
		public void RemoveAt(int index) {
			Remove(Objects[index]);
		}
		void Drop(object value) {
			int index = objects == null ? -1 : objects.IndexOf(value);
			if(index < 0) return;
			objects.RemoveAt(index);
			OnListChanged(ListChangedType.ItemDeleted, index);
		}
		void IObjectChange.OnObjectChanged(object sender, ObjectChangeEventArgs args) {
			if(args.Reason == ObjectChangeReason.Delete) Drop(sender);
		}
		public void Clear() {
			Objects.Clear();
			OnListChanged(ListChangedType.Reset, -1);
		}
		public bool Contains(object value) { return Objects.Contains(value); }
		public int IndexOf(object value) { return Objects.IndexOf(value); }
		public void Insert(int index, object value) { throw new NotSupportedException(); }
		public bool IsReadOnly { get { return false; } }
		public bool IsFixedSize { get { return false; } }
		public void CopyTo(Array array, int index) { Objects.CopyTo(array, index); }
		public object SyncRoot { get { return this; } }
		public bool IsSynchronized { get { return false; } }
		public IEnumerator GetEnumerator() { return Objects.GetEnumerator(); }
		public bool AllowNew { get { return true; } }
		public bool AllowEdit { get { return true; } }
		public bool AllowRemove { get { return true; } }
		public bool SupportsChangeNotification { get { return true; } }
		public bool SupportsSearching { get { return false; } }
		public bool SupportsSorting { get { return false; } }
		public bool IsSorted { get { return false; } }
		public PropertyDescriptor SortProperty { get { return null; } }
		public ListSortDirection SortDirection { get { return ListSortDirection.Ascending; } }
		void IBindingList.AddIndex(PropertyDescriptor property) { }
		void IBindingList.RemoveIndex(PropertyDescriptor property) { }
		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) { throw new NotSupportedException(); }
		void IBindingList.RemoveSort() { throw new NotSupportedException(); }
		int IBindingList.Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }
		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors) {
			return GetItemProperties(new ItemProperties(this), listAccessors);
		}
		string ITypedList.GetListName(PropertyDescriptor[] listAccessors) {
			return GetListName(listAccessors);
		}
		public void BeginInit() {
			initializing = true;
		}
		public void EndInit() {
			initializing = false;
			OnListChanged(ListChangedType.Reset, -1);
		}
	}
}
