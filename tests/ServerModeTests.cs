/*
 * Tests XpoServerModeGridObjectDataSource, which serves grid rows, sorting, grouping, summaries,
 * filtering and key lookups by querying the store. The constructor saves six Sale rows and builds
 * a source over Sale, and each test gets this fixture new, since xUnit makes a fresh instance per
 * test. Sort turns name and direction pairs into ListSortDescriptions over the source's own
 * descriptors, and Amounts reads the rows by index. Supplier and Delivery supply a grouping by a
 * reference member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataStore;
using DevExpress.Data;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using Xunit;

namespace Tests {
	public class Sale : XPObject {
		public Sale(Session session) : base(session) { }
		public string Region;
		public int Amount;
		[NonPersistent]
		public string Label { get { return Region + Amount; } set { } }
	}

	public class Supplier : XPObject {
		public Supplier(Session session) : base(session) { }
		public string Name;
	}

	public class Delivery : XPObject {
		public Delivery(Session session) : base(session) { }
		public Supplier Supplier;
	}

	public class ServerModeTests {
		readonly Session session = new Session(new SimpleDataLayer(new MemoryStore(AutoCreateOption.DatabaseAndSchema)));
		readonly XpoServerModeGridObjectDataSource source;
		readonly PropertyDescriptorCollection properties;

		public ServerModeTests() {
			foreach(string sale in new[] { "North 10", "South 5", "North 30", "South 35", "West 7", "South 20" })
				new Sale(session) { Region = sale.Split(' ')[0], Amount = int.Parse(sale.Split(' ')[1]) }.Save();
			source = new XpoServerModeGridObjectDataSource(session, session.GetClassInfo(typeof(Sale)), null, "Region;Amount");
			// The descriptors are read once here and shared by Sort and the tests.
			properties = ((ITypedList)source).GetItemProperties(null);
		}

		/// <summary>
		/// Arguments alternate column name and direction and must come in pairs.
		/// </summary>
		ListSortDescriptionCollection Sort(params object[] columnsAndDirections) {
			List<ListSortDescription> sorts = new List<ListSortDescription>();
			for(int i = 0; i < columnsAndDirections.Length; i += 2)
				sorts.Add(new ListSortDescription(properties[(string)columnsAndDirections[i]], (ListSortDirection)columnsAndDirections[i + 1]));
			return new ListSortDescriptionCollection(sorts.ToArray());
		}

		IEnumerable<int> Amounts() {
			return Enumerable.Range(0, source.Count).Select(i => ((Sale)source[i]).Amount);
		}

		[Fact]
		public void RowsComeInTheOrderOfTheSortColumns() {
			source.ApplySort(Sort("Region", ListSortDirection.Ascending, "Amount", ListSortDirection.Descending), 0, null, null);
			// North 30 and 10 come first, then South 35, 20 and 5, then West 7.
			Assert.Equal(new[] { 30, 10, 35, 20, 5, 7 }, Amounts());
		}

		[Fact]
		public void GroupsAndTotalsAreSummarisedByTheStore() {
			PropertyDescriptor amount = properties["Amount"];
			List<ListSourceSummaryItem> groupSummary = new List<ListSourceSummaryItem> { new ListSourceSummaryItem(amount, SummaryItemType.Sum, "sum") };
			List<ListSourceSummaryItem> totalSummary = new List<ListSourceSummaryItem> {
				new ListSourceSummaryItem(null, SummaryItemType.Count, "count"), new ListSourceSummaryItem(amount, SummaryItemType.Sum, "sum"),
				new ListSourceSummaryItem(amount, SummaryItemType.Min, "min"), new ListSourceSummaryItem(amount, SummaryItemType.Max, "max"),
				new ListSourceSummaryItem(amount, SummaryItemType.Average, "average") };
			// A group count of 1 groups by Region, the first sort column, and sums Amount within
			// each group.
			source.ApplySort(Sort("Region", ListSortDirection.Descending, "Amount", ListSortDirection.Ascending), 1, groupSummary, totalSummary);

			List<ListSourceGroupInfo> groups = source.GetGroupInfo(null);
			Assert.Equal(new object[] { "West", "South", "North" }, groups.Select(g => g.GroupValue));
			Assert.Equal(new[] { 1, 3, 2 }, groups.Select(g => g.ChildDataRowCount));
			// North 10+30=40, South 5+35+20=60, West 7.
			Assert.Equal(new[] { 7m, 60m, 40m }, groups.Select(g => Convert.ToDecimal(g.Summary["sum"])));
			// Inside each group, rows follow Amount ascending.
			Assert.Equal(new[] { 7, 5, 20, 35, 10, 30 }, Amounts());
			Dictionary<object, object> total = source.GetTotalSummary();
			Assert.Equal(6, Convert.ToInt32(total["count"]));
			Assert.Equal(107, Convert.ToInt32(total["sum"]));
			Assert.Equal(5, Convert.ToInt32(total["min"]));
			Assert.Equal(35, Convert.ToInt32(total["max"]));
			// 10+5+30+35+7+20=107 over 6 rows, compared to six decimal places.
			Assert.Equal(107.0 / 6, Convert.ToDouble(total["average"]), 6);
		}

		[Fact]
		public void FilterSearchAndKeysWorkOnTheStoresRows() {
			// The filter keeps 10, 30, 35 and 20 and drops 5 and 7.
			source.Filter = "[Amount] > 8";
			Assert.Equal(4, source.Count);
			// Prefix matching ignores case, so 'so' finds a South row.
			object south = source.FindKeyByBeginWith(properties["Region"], "so");
			Assert.Equal("South", ((Sale)session.GetObjectByKey(source.ClassInfo, south)).Region);
			object key = source.FindKeyByValue(properties["Amount"], 30);
			int index = source.GetRowIndexByKey(key);
			Assert.Equal(key, source.GetRowKey(index));
			Assert.Equal(30, ((Sale)source[index]).Amount);
			// The row with 7 is filtered out, so no key is found.
			Assert.Null(source.FindKeyByValue(properties["Amount"], 7));
			// With the boolean after 0 set to true, values from rows the filter removed are
			// included, which adds West.
			Assert.Equal(new object[] { "North", "South" }, source.GetUniqueColumnValues(properties["Region"], 0, false, false));
			Assert.Equal(new object[] { "North", "South", "West" }, source.GetUniqueColumnValues(properties["Region"], 0, true, false));
		}

		[Fact]
		public void ARowIsFoundInAListGroupedByAReferenceBeforeItsRowsAreRead() {
			Supplier a = new Supplier(session) { Name = "A" }, b = new Supplier(session) { Name = "B" };
			Delivery target = new Delivery(session) { Supplier = a };
			foreach(Delivery delivery in new[] { new Delivery(session) { Supplier = b }, target, new Delivery(session) { Supplier = b } })
				delivery.Save();
			// Supplier! names the Supplier reference itself as a column, so the grouping below is
			// by supplier object.
			XpoServerModeGridObjectDataSource deliveries = new XpoServerModeGridObjectDataSource(session, session.GetClassInfo(typeof(Delivery)), null, "Oid;Supplier!");
			List<ListChangedType> changes = new List<ListChangedType>();
			deliveries.ListChanged += (sender, e) => changes.Add(e.ListChangedType);
			PropertyDescriptor supplier = ((ITypedList)deliveries).GetItemProperties(null)["Supplier!"];
			deliveries.ApplySort(new ListSortDescriptionCollection(new[] { new ListSortDescription(supplier, ListSortDirection.Ascending) }), 1, null, null);
			// The row is located and its key read back without any ListChanged event being raised.
			int index = deliveries.GetRowIndexByKey(target.Oid);
			Assert.Equal(target.Oid, deliveries.GetRowKey(index));
			Assert.Empty(changes);
		}

		[Fact]
		public void CriteriaOverANonPersistentMemberAreRefused() {
			PropertyDescriptor label = TypeDescriptor.GetProperties(typeof(Sale))["Label"];
			// Both filtering and sorting by Label throw ArgumentException.
			Assert.Throws<ArgumentException>(() => source.Filter = "[Label] = 'North10'");
			Assert.Throws<ArgumentException>(() => source.ApplySort(new ListSortDescriptionCollection(new[] { new ListSortDescription(label, ListSortDirection.Ascending) }), 0, null, null));
		}

		[Fact]
		public void ARowAddedBehindTheCachesBackResetsTheList() {
			List<ListChangedType> changes = new List<ListChangedType>();
			source.ListChanged += (sender, e) => changes.Add(e.ListChangedType);
			Assert.Equal(6, source.Count);
			// This save is made behind the source's cached rows; the next access returns null for
			// the row, raises one Reset, and then Count includes the new row.
			new Sale(session) { Region = "East", Amount = 1 }.Save();
			Assert.Null(source[0]);
			Assert.Equal(new[] { ListChangedType.Reset }, changes.ToArray());
			Assert.Equal(7, source.Count);
		}
	}
}
