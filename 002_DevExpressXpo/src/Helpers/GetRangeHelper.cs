using System.Collections;
using System.Collections.Generic;
namespace DevExpress.Xpo.Helpers {
	public static class GetRangeHelper {
		/// <summary>
		/// The count items of the list from start on.
		/// </summary>
		public static ICollection GetRange(IList list, int start, int count) {
			object[] result = new object[count];
			for(int i = 0; i < count; i++)
				result[i] = list[start + i];
			return result;
		}
		/// <summary>
		/// The list in consecutive ranges whose lengths an IN list takes (XpoDefault.GetTerminalInSize).
		/// </summary>
		public static IEnumerable<ICollection> GetInChunks(IList list) {
			for(int start = 0; start < list.Count; ) {
				int count = XpoDefault.GetTerminalInSize(list.Count - start);
				yield return GetRange(list, start, count);
				start += count;
			}
		}
	}
}
