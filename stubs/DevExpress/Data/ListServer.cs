// Stand-in for the outside list-server contracts (DevExpress.Data) that a server-mode grid drives.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Data {
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom }

	public class ListSourceSummaryItem {
		public PropertyDescriptor Descriptor;
		public SummaryItemType SummaryType;
		public object Key;
		public ListSourceSummaryItem(PropertyDescriptor descriptor, SummaryItemType summaryType, object key) {
			Descriptor = descriptor;
			SummaryType = summaryType;
			Key = key;
		}
	}

	public class ListSourceGroupInfo {
		public object GroupValue;
		public int Level;
		public int ChildDataRowCount;
		public readonly Dictionary<object, object> Summary = new Dictionary<object, object>();
	}

	/// <summary>
	/// A list whose rows, groups and summaries are computed by a server rather than held in memory.
	/// </summary>
	public interface IListServer : IList {
		void ApplySort(ListSortDescriptionCollection sortInfo, int groupCount, List<ListSourceSummaryItem> summaryInfo, List<ListSourceSummaryItem> totalSummaryInfo);
		object FindKeyByBeginWith(PropertyDescriptor column, string value);
		object FindKeyByValue(PropertyDescriptor column, object value);
		List<ListSourceGroupInfo> GetGroupInfo(ListSourceGroupInfo parentGroup);
		int GetRowIndexByKey(object key);
		object GetRowKey(int index);
		Dictionary<object, object> GetTotalSummary();
		object[] GetUniqueColumnValues(PropertyDescriptor descriptor, int maxCount, bool includeFilteredOut, bool roundDataTime);
	}
}
