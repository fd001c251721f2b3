using System.Collections;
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
	}
}
