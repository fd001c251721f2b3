namespace DevExpress.Xpo.Helpers {
	using System.Collections.Generic;
	using DevExpress.Data;
	/// <summary>
	/// A group of a server-mode source: its rows start at StartIndex, and the top group also holds
	/// the total summaries.
	/// </summary>
	public class XpoListSourceGroupInfo : ListSourceGroupInfo {
		public int StartIndex;
		public List<ListSourceGroupInfo> ChildrenGroups;
		public readonly Dictionary<object, object> TotalSummary = new Dictionary<object, object>();
	}
}
