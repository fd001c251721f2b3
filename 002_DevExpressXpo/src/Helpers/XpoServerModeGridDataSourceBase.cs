/*
 * Exposes the persistent objects of one class to a grid as a read-only server-mode list, where
 * rows, counts, group info, row keys and totals all come from a cache that a subclass builds on
 * demand. Fixed and filter criteria are each expanded into persistent form when assigned, and the
 * two are combined as FullCriteria for queries. Changing sort, grouping, summaries or the filter
 * only drops the cache, so the next read rebuilds it; changing the fixed criteria also raises a
 * ListChanged Reset. Key lookups and distinct-value queries go straight to Session.SelectData, and
 * the ServerExceptionThrown subscribers decide whether a failure is rethrown or turned into an
 * empty result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data.Filtering.Exceptions;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo.Helpers {
	public abstract class XpoServerModeGridDataSourceBase : IXpoServerModeGridDataSource, IFilteredXtraBindingList, IBindingList, ITypedList, DevExpress.Data.IListServer, IList, ICollection, IEnumerable, IXPClassInfoAndSessionProvider, IXPClassInfoProvider, ISessionProvider, IDataLayerProvider, IXPDictionaryProvider {
		/// <summary>
		/// HaraKiriInvoker passes HardReset to this helper's DeferInvoke instead of calling
		/// HardReset inline.
		/// </summary>
		private readonly DeferredInvoker haraKiriInvocationHelper;
		/// <summary>
		/// Null until the first read through Cache, and set back to null by SoftReset so the next
		/// read builds a cache from the current sort, grouping and criteria.
		/// </summary>
		XpoServerModeGridCacheBase _Cache;

		List<XpoServerModeGridSortInfo> _SortInfo;
		int _GroupCount;
		List<XpoServerModeGridAggregateItem> _SummaryInfo;
		List<XpoServerModeGridAggregateItem> _TotalSummaryInfo;
		CriteriaOperator _FixedCriteria;
		CriteriaOperator _FilterCriteria;
		Session _Session;
		XPClassInfo _ClassInfo;
		public event ServerExceptionThrownEventHandler ServerExceptionThrown;
		/// <summary>
		/// The fixed criteria is expanded here, so a criteria that cannot run on the server makes
		/// the constructor throw ArgumentException.
		/// </summary>
		protected XpoServerModeGridDataSourceBase(Session initialSession, XPClassInfo initialClassInfo, CriteriaOperator initialFixedCriteria) {
			_Session = initialSession;
			_ClassInfo = initialClassInfo;
			_FixedCriteria = ExpandFilter(initialSession, initialClassInfo, initialFixedCriteria);
			haraKiriInvocationHelper = new DeferredInvoker();
		}
		/// <summary>
		/// Passes cacheExceptionThrown to the new cache, so its server errors reach the
		/// ServerExceptionThrown subscribers of this source.
		/// </summary>
		protected XpoServerModeGridCacheBase Cache {
			get {
				if(_Cache == null) {
					_Cache = CreateCache(new ServerExceptionThrownEventHandler(cacheExceptionThrown));
				}
				return _Cache;
			}
		}
		protected abstract XpoServerModeGridCacheBase CreateCache(ServerExceptionThrownEventHandler serverExceptionThrownEventHandler);
		/// <summary>
		/// Rows are read through the cache; the setter throws because the list is read-only.
		/// </summary>
		public object this[int index] { get { return Cache.GetRow(index); } set { throw new NotSupportedException(); } }
		public int Count { get { return Cache.Count; } }
		/// <summary>
		/// Created empty on first read; ApplySort replaces the whole list instead of editing it.
		/// </summary>
		public List<XpoServerModeGridSortInfo> SortInfo {
			get {
				if(_SortInfo == null) {
					_SortInfo = new List<XpoServerModeGridSortInfo>();
				}
				return _SortInfo;
			}
		}
		/// <summary>
		/// Changed only by ApplySort.
		/// </summary>
		public int GroupCount {
			get {
				return _GroupCount;
			}
		}
		public List<XpoServerModeGridAggregateItem> SummaryInfo {
			get {
				if(_SummaryInfo == null) {
					_SummaryInfo = new List<XpoServerModeGridAggregateItem>();
				}
				return _SummaryInfo;
			}
		}
		public List<XpoServerModeGridAggregateItem> TotalSummaryInfo {
			get {
				if(_TotalSummaryInfo == null) {
					_TotalSummaryInfo = new List<XpoServerModeGridAggregateItem>();
				}
				return _TotalSummaryInfo;
			}
		}
		/// <summary>
		/// Only an identical reference is skipped, so an equal but separate criteria object is
		/// still expanded and resets the list. HardReset is used here, unlike the filter setter, so
		/// bound controls are also told to reload.
		/// </summary>
		public virtual void SetFixedCriteria(CriteriaOperator op) {
			if(object.ReferenceEquals(_FixedCriteria, op)) {
				return;
			}
			_FixedCriteria = ExpandFilter(Session, ClassInfo, op);
			HardReset();
		}
		public CriteriaOperator FixedCriteria {
			get { return _FixedCriteria; }
		}
		CriteriaOperator IFilteredXtraBindingList.Filter { 
			get { return FixedCriteria; }
			set { SetFixedCriteria(value); }
		}
		/// <summary>
		/// Expands persistent aliases so the criteria refers only to stored data. If the result
		/// would still need in-memory post-processing, it cannot be sent to the server, so
		/// ArgumentException reports the original text and the cause.
		/// </summary>
		protected static CriteriaOperator ExpandFilter(IPersistentValueExtractor session, XPClassInfo ci, CriteriaOperator op) {
			ExpandedCriteriaHolder expanded = PersistentCriterionExpander.Expand(session, ci, op);
			if(expanded.RequiresPostProcessing) {
				throw new ArgumentException(Res.GetString("PersistentAliasExpander_NonPersistentCriteria", CriteriaOperator.ToString(op), expanded.PostProcessingCause));
			}
			return expanded.ExpandedCriteria;
		}
		public CriteriaOperator FilterCriteria {
			get { return _FilterCriteria; }
			// Same reference check as SetFixedCriteria, but only SoftReset follows: the cache is
			// dropped and no ListChanged is raised.
			set {
				if(object.ReferenceEquals(_FilterCriteria, value)) {
					return;
				}
				_FilterCriteria = ExpandFilter(Session, ClassInfo, value);
				SoftReset();
			}
		}
		/// <summary>
		/// Every query that respects the user filter goes through this And of the two criteria.
		/// </summary>
		public CriteriaOperator FullCriteria {
			get { return FixedCriteria & FilterCriteria; }
		}
		public Session Session {
			get { return _Session; }
		}
		public XPClassInfo ClassInfo {
			get { return _ClassInfo; }
		}
		/// <summary>
		/// Always returns null, and the setter ignores its value.
		/// </summary>
		public ISynchronizeInvoke NotificationInvoker {
			get {
				return null;
			}
			set {
			}
		}
		/// <summary>
		/// Queries the key column alone, for at most one row, within findCriteria and FullCriteria,
		/// and returns the first cell of the first row. For example, a find on Name = 'A' with
		/// fixed criteria Active = true runs Name = 'A' And Active = true, and a result of [[42]]
		/// gives 42. It returns null when nothing matches, or when the exception handlers do not
		/// ask for a rethrow.
		/// </summary>
		object FindKeyByCriteria(CriteriaOperator findCriteria) {
			if(Session == null)
				throw new InvalidOperationException("Session not assigned");
			if(ClassInfo == null)
				throw new InvalidOperationException("ClassInfo not assigned");
			CriteriaOperator op = findCriteria & FullCriteria;
			CriteriaOperatorCollection props = new CriteriaOperatorCollection();
			props.Add(new OperandProperty(ClassInfo.KeyProperty.Name));
			System.Collections.IList result = null;
			try {
				result = Session.SelectData(ClassInfo, props, op, false, 1, null);
			} catch(Exception ex) {
				if(NeedRethrowException(ex))
					throw;
				else
					return null;
			}
			if(result.Count == 0)
				return null;
			return ((System.Collections.IList)result[0])[0];
		}
		/// <summary>
		/// If the column is the key property itself, no query runs and the value is only converted
		/// by ExtractPersistentValue. Any other column is searched with an equality criterion.
		/// </summary>
		public object FindKeyByValue(PropertyDescriptor column, object value) {
			CriteriaOperator op = ExtractExpression(column);
			OperandProperty property = op as OperandProperty;
			if(!ReferenceEquals(property, null) && property.PropertyName == ClassInfo.KeyProperty.Name)
				return Session.ExtractPersistentValue(value);
			return FindKeyByCriteria(op == new OperandValue(value));
		}
		/// <summary>
		/// Searches with a LIKE criterion on the column, using the pattern from
		/// LikeData.CreateStartsWithPattern.
		/// </summary>
		public object FindKeyByBeginWith(PropertyDescriptor column, string value) {
			string pattern = LikeData.CreateStartsWithPattern(value);
			return FindKeyByCriteria(new BinaryOperator(ExtractExpression(column), new OperandValue(pattern), BinaryOperatorType.Like));
		}
		/// <summary>
		/// Compares two lists item by item with object.Equals, so order matters. Two nulls are
		/// equal, and a null against a non-null list is not.
		/// </summary>
		static bool IsEquals<T>(List<T> a, List<T> b) {
			if(a == null && b == null)
				return true;
			if(a == null || b == null)
				return false;
			if(a.Count != b.Count)
				return false;
			for(int i = 0; i < a.Count; i++) {
				if(!object.Equals(a[i], b[i])) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// All inputs are converted first. If the group count and all three lists equal the current
		/// ones, the cache is kept. Otherwise everything is replaced and the cache is dropped; for
		/// example, the same sorts with groupCount going from 1 to 0 still cause a reset.
		/// </summary>
		public void ApplySort(ListSortDescriptionCollection sortInfo, int groupCount, List<DevExpress.Data.ListSourceSummaryItem> summaryInfo, List<DevExpress.Data.ListSourceSummaryItem> totalSummaryInfo) {
			List<XpoServerModeGridSortInfo> newSortInfo = ConvertToXpo(sortInfo);
			if(this.GroupCount != 0)
				if(newSortInfo.Count < groupCount)
					throw new ArgumentException("groupCount");
			List<XpoServerModeGridAggregateItem> newSummaryInfo = ConvertToXpo(summaryInfo);
			List<XpoServerModeGridAggregateItem> newTotalSummaryInfo = ConvertToXpo(totalSummaryInfo);
			if(GroupCount == groupCount && IsEquals(SortInfo, newSortInfo) && IsEquals(SummaryInfo, newSummaryInfo) && IsEquals(TotalSummaryInfo, newTotalSummaryInfo))
				return;
			_SortInfo = newSortInfo;
			_GroupCount = groupCount;
			_SummaryInfo = newSummaryInfo;
			_TotalSummaryInfo = newTotalSummaryInfo;
			SoftReset();
		}
		/// <summary>
		/// A descriptor name ending in "!" on a plain property follows the member path and keeps
		/// the reference type of its last member. The sort still runs on the stored value, and
		/// GetUniqueColumnValues later turns those key values into objects of that type.
		/// </summary>
		protected XpoServerModeGridSortInfo CreateSortInfo(ListSortDescription d) {
			CriteriaOperator op = ExtractExpression(d.PropertyDescriptor);
			SortingDirection direction = d.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending;
			OperandProperty property = op as OperandProperty;
			XPClassInfo substituteKeyWithObjectClassInfo = null;
			if(!ReferenceEquals(property, null) && d.PropertyDescriptor.Name.EndsWith("!")) {
				MemberInfoCollection pMembers = new MemberInfoCollection(ClassInfo, property.PropertyName);
				substituteKeyWithObjectClassInfo = pMembers[pMembers.Count - 1].ReferenceType;
			}
			return new XpoServerModeGridSortInfo(op, direction, substituteKeyWithObjectClassInfo);
		}
		/// <summary>
		/// A null collection gives an empty list, so ApplySort with null sorting clears every sort.
		/// </summary>
		List<XpoServerModeGridSortInfo> ConvertToXpo(ListSortDescriptionCollection sortInfo) {
			List<XpoServerModeGridSortInfo> result = new List<XpoServerModeGridSortInfo>();
			if(sortInfo != null) {
				foreach(ListSortDescription d in sortInfo) {
					result.Add(CreateSortInfo(d));
				}
			}
			return result;
		}
		/// <summary>
		/// Each item keeps its Key, so computed summaries can be matched back to the grid's summary
		/// items.
		/// </summary>
		List<XpoServerModeGridAggregateItem> ConvertToXpo(List<DevExpress.Data.ListSourceSummaryItem> summaryInfo) {
			List<XpoServerModeGridAggregateItem> result = new List<XpoServerModeGridAggregateItem>();
			if(summaryInfo != null) {
				foreach(DevExpress.Data.ListSourceSummaryItem i in summaryInfo) {
					result.Add(new XpoServerModeGridAggregateItem(ExtractExpression(i.Descriptor), ConvertAggregate(i.SummaryType), i.Key));
				}
			}
			return result;
		}
		/// <summary>
		/// Five summary types map one to one; any other type maps to Aggregate.Exists.
		/// </summary>
		Aggregate ConvertAggregate(DevExpress.Data.SummaryItemType summaryItemType) {
			switch(summaryItemType) {
				case DevExpress.Data.SummaryItemType.Sum:
					return Aggregate.Sum;
				case DevExpress.Data.SummaryItemType.Min:
					return Aggregate.Min;
				case DevExpress.Data.SummaryItemType.Max:
					return Aggregate.Max;
				case DevExpress.Data.SummaryItemType.Count:
					return Aggregate.Count;
				case DevExpress.Data.SummaryItemType.Average:
					return Aggregate.Avg;
				default:
					return Aggregate.Exists;
			}
		}
		/// <summary>
		/// The getter renders FilterCriteria as text, and the setter parses the text and goes
		/// through the FilterCriteria setter, so expansion and the cache drop apply there too.
		/// </summary>
		public string Filter {
			get { return CriteriaOperator.ToString(FilterCriteria); }
			set { FilterCriteria = CriteriaOperator.Parse(value); }
		}
		/// <summary>
		/// This and the next three members delegate to Cache, so the first call after a reset
		/// builds a new cache.
		/// </summary>
		public List<DevExpress.Data.ListSourceGroupInfo> GetGroupInfo(DevExpress.Data.ListSourceGroupInfo parentGroup) {
			return Cache.GetGroupInfo(parentGroup);
		}
		public int GetRowIndexByKey(object key) {
			return Cache.GetRowIndexByKey(key);
		}
		public object GetRowKey(int index) {
			return Cache.GetRowKey(index);
		}
		public Dictionary<object, object> GetTotalSummary() {
			return Cache.GetTotalSummary();
		}
		/// <summary>
		/// Selects the column expression grouped by itself and sorted ascending, so each distinct
		/// non-null value comes back once. With includeFilteredOut, only the fixed criteria limits
		/// the rows and the user filter is ignored.
		/// </summary>
		public object[] GetUniqueColumnValues(PropertyDescriptor descriptor, int maxCount, bool includeFilteredOut, bool roundDataTime) {
			XpoServerModeGridSortInfo pInfo = CreateSortInfo(new ListSortDescription(descriptor, System.ComponentModel.ListSortDirection.Ascending));
			CriteriaOperatorCollection props = new CriteriaOperatorCollection();
			props.Add(pInfo.Expression);
			SortingCollection sorting = new SortingCollection();
			sorting.Add(new SortProperty(CriteriaOperator.ToString(pInfo.Expression), pInfo.Direction));
			CriteriaOperator filter = includeFilteredOut ? FixedCriteria : FullCriteria;
			filter = filter & pInfo.Expression.IsNotNull();
			// With no limit given, one row more than 10240 is requested so the check below can
			// tell that there are too many. For example, 10241 rows give an empty array, and 10240
			// rows are all returned. A positive maxCount such as 50 caps the rows with no such
			// check.
			int topSelectedRecords = maxCount <= 0 ? 10241 : maxCount;
			System.Collections.IList result;
			try {
				result = Session.SelectData(ClassInfo, props, filter, props, null, false, topSelectedRecords, sorting);
			} catch(Exception ex) {
				// On failure the subscribers decide: rethrow, or return an empty array.
				if(NeedRethrowException(ex))
					throw;
				else
					return new object[0];
			}
			if(maxCount <= 0 && result.Count > 10240) {
				return new object[0];
			}
			object[] res = ExtractObjectsArray(result, roundDataTime);
			// The selected values are keys of the reference class, so they are wrapped in an
			// XPCursor of that class and its items are copied out. The caller then gets objects
			// instead of key values.
			if(!ReferenceEquals(pInfo.SubstituteKeyWithObjectClassInfo, null)) {
				res = new ArrayList(new XPCursor(Session, pInfo.SubstituteKeyWithObjectClassInfo, res)).ToArray();
			}
			return res;
		}
		/// <summary>
		/// Takes the first column of each row. When rounding is requested and the first value is a
		/// DateTime, each value is cut to its date and added only if it differs from the date added
		/// last. Because the rows arrive sorted ascending, two times on one day and one on the next
		/// give two values. Null or non-DateTime entries are skipped.
		/// </summary>
		object[] ExtractObjectsArray(System.Collections.IList selected, bool roundDataTime) {
			if(selected.Count == 0)
				return new object[0];
			ArrayList ret = new ArrayList(selected.Count);
			Nullable<DateTime> last;
			if(roundDataTime && ((IList)selected[0])[0] is DateTime) {
				last = null;
				foreach(IList row in selected) {
					Nullable<DateTime> current = row[0] as Nullable<DateTime>;
					if(current.HasValue && current.Value.Date != last) {
						last = current.Value.Date;
						ret.Add(last);
					}
				}
			} else {
				foreach(IList row in selected) {
					ret.Add(row[0]);
				}
			}
			return ret.ToArray();
		}
		int IList.Add(object value) {
			throw new NotSupportedException();
		}
		void IList.Clear() {
			throw new NotSupportedException();
		}
		bool IList.Contains(object value) {
			return ((IList)this).IndexOf(value) >= 0;
		}
		/// <summary>
		/// Any failure to get a key from the value, such as an object of another type, gives -1
		/// instead of an exception; otherwise the cache looks up the row position for that key.
		/// Contains relies on this.
		/// </summary>
		int IList.IndexOf(object value) {
			object key;
			try {
				key = this.Session.GetKeyValue(value);
			} catch {
				return -1;
			}
			return GetRowIndexByKey(key);
		}
		void IList.Insert(int index, object value) {
			throw new NotSupportedException();
		}
		bool IList.IsFixedSize { get { return true; } }
		bool IList.IsReadOnly { get { return true; } }
		void IList.Remove(object value) {
			throw new NotSupportedException();
		}
		void IList.RemoveAt(int index) {
			throw new NotSupportedException();
		}
		void ICollection.CopyTo(Array array, int index) {
			throw new NotSupportedException();
		}
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
		/// <summary>
		/// Enumerates through this list, so each item comes through the cache as well.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return new XpoServerModeEnumerator(this);
		}
		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors) {
			return GetItemProperties(listAccessors);
		}
		string ITypedList.GetListName(PropertyDescriptor[] listAccessors) {
			return GetListName(listAccessors);
		}
		/// <summary>
		/// Dictionary and DataLayer are null when no session is assigned.
		/// </summary>
		public DevExpress.Xpo.Metadata.XPDictionary Dictionary {
			get {
				if(Session == null)
					return null;
				return Session.Dictionary;
			}
		}
		public DevExpress.Xpo.IDataLayer DataLayer {
			get {
				if(Session == null)
					return null;
				return Session.DataLayer;
			}
		}
		internal void HaraKiriInvoker()
		{
			haraKiriInvocationHelper.DeferInvoke(new HardResetDelegate(HardReset));
		}
		protected abstract CriteriaOperator ExtractExpression(PropertyDescriptor propertyDescriptor);
		protected abstract PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors);
		protected abstract string GetListName(PropertyDescriptor[] listAccessors);
		/// <summary>
		/// Drops the cache without telling bound controls; the next cache read rebuilds it.
		/// </summary>
		private void SoftReset() {
			_Cache = null;
		}
		/// <summary>
		/// Also raises ListChanged with Reset and index -1, so bound controls reload all rows.
		/// Reload is the same call.
		/// </summary>
		public void HardReset() {
			SoftReset();
			if(ListChanged != null) {
				ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}
		public void Reload() {
			HardReset();
		}
		/// <summary>
		/// Wraps the exception in event args and raises ServerExceptionThrown. It rethrows only if
		/// the Action left in the args is Rethrow; otherwise callers fall back to null or an empty
		/// result.
		/// </summary>
		bool NeedRethrowException(Exception e) {
			ServerExceptionThrownEventArgs args = new ServerExceptionThrownEventArgs(e);
			cacheExceptionThrown(this, args);
			return args.Action == ServerExceptionThrownAction.Rethrow;
		}
		void cacheExceptionThrown(object sender, ServerExceptionThrownEventArgs e) {
			if(ServerExceptionThrown != null) {
				ServerExceptionThrown(this, e);
			}
		}
		void IBindingList.AddIndex(PropertyDescriptor property) {
		}
		object IBindingList.AddNew() {
			throw new System.NotSupportedException();
		}
		bool IBindingList.AllowEdit {
			get { return false; }
		}
		bool IBindingList.AllowNew {
			get { return false; }
		}
		bool IBindingList.AllowRemove {
			get { return false; }
		}
		/// <summary>
		/// Sorting is only possible through the public ApplySort overload; this one and the other
		/// IBindingList sort members throw.
		/// </summary>
		void IBindingList.ApplySort(PropertyDescriptor property, System.ComponentModel.ListSortDirection direction) {
			throw new System.NotSupportedException();
		}
		int IBindingList.Find(PropertyDescriptor property, object key) {
			throw new System.NotSupportedException();
		}
		bool IBindingList.IsSorted {
			get { throw new System.NotSupportedException(); }
		}
		public event ListChangedEventHandler ListChanged;
		void IBindingList.RemoveIndex(PropertyDescriptor property) {
		}
		void IBindingList.RemoveSort() {
			throw new System.NotSupportedException();
		}
		ListSortDirection IBindingList.SortDirection {
			get { throw new System.NotSupportedException(); }
		}
		PropertyDescriptor IBindingList.SortProperty {
			get { throw new System.NotSupportedException(); }
		}
		/// <summary>
		/// True, because HardReset raises ListChanged.
		/// </summary>
		bool IBindingList.SupportsChangeNotification {
			get { return true; }
		}
		bool IBindingList.SupportsSearching {
			get { return false; }
		}
		bool IBindingList.SupportsSorting {
			get { return false; }
		}
	}
	/// <summary>
	/// Object-based source: each column maps to a property expression, and the item properties come
	/// from the DisplayableProperties string.
	/// </summary>
	public class XpoServerModeGridObjectDataSource : XpoServerModeGridDataSourceBase {
		private string _DisplayableProperties;
		ItemProperties itemProperties;
		public XpoServerModeGridObjectDataSource(Session initialSession, XPClassInfo initialClassInfo, CriteriaOperator initialFixedCriteria, string displayableProperties)
			: base(initialSession, initialClassInfo, initialFixedCriteria) {
			_DisplayableProperties = displayableProperties;
		}
		public string DisplayableProperties {
			get {
				// A null string becomes empty on first read, so callers never see null.
				if(_DisplayableProperties == null) {
					_DisplayableProperties = string.Empty;
				}
				return _DisplayableProperties;
			}
		}
		protected override XpoServerModeGridCacheBase CreateCache(ServerExceptionThrownEventHandler serverExceptionThrownEventHandler) {
			return new XpoServerModeGridObjectsCache(this, serverExceptionThrownEventHandler);
		}
		/// <summary>
		/// A missing descriptor or an empty name gives a null expression. Otherwise the descriptor
		/// name becomes a property operand and is expanded the same way as in ExpandFilter,
		/// throwing ArgumentException if it cannot run on the server.
		/// </summary>
		protected override CriteriaOperator ExtractExpression(PropertyDescriptor propertyDescriptor) {
			if(propertyDescriptor == null || propertyDescriptor.Name == null || propertyDescriptor.Name.Length == 0) {
				return null;
			}
			CriteriaOperator res = new OperandProperty(propertyDescriptor.Name);
			ExpandedCriteriaHolder expanded = PersistentCriterionExpander.Expand(ClassInfo, Session, res);
			if(expanded.RequiresPostProcessing) {
				throw new ArgumentException(Res.GetString("PersistentAliasExpander_NonPersistentCriteria", CriteriaOperator.ToString(res), expanded.PostProcessingCause));
			}
			return expanded.ExpandedCriteria;
		}
		/// <summary>
		/// The ItemProperties instance is created once and reused for every call.
		/// </summary>
		protected override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
			if(itemProperties == null) {
				itemProperties = new ItemProperties(this);
			}
			return XPBaseCollection.GetItemProperties(itemProperties, listAccessors);
		}
		protected override string GetListName(PropertyDescriptor[] listAccessors) {
			return XPBaseCollection.GetListName(listAccessors);
		}
		/// <summary>
		/// Supplies this source's DisplayableProperties to the shared property logic in
		/// XPBaseCollection.
		/// </summary>
		class ItemProperties : XPBaseCollection.ItemProperties {
			public ItemProperties(XpoServerModeGridObjectDataSource context) : base(context) { }
			public override string GetDisplayableProperties() {
				return ((XpoServerModeGridObjectDataSource)Context).DisplayableProperties;
			}
		}
	}
}
