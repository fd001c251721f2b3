/*
 * Checks that IdList behaves as a value: equality compares elements one by one in order, the hash
 * ignores order, CompareTo decides at the first differing element, and a null argument throws
 * ArgumentException.
 */
using System;
using DevExpress.Xpo.Helpers;
using Xunit;

namespace Tests {
	public class IdListTests {
		static IdList Ids(params object[] items) {
			return new IdList(items);
		}

		[Fact]
		public void EqualsComparesElementByElementInOrder() {
			Assert.True(Ids(1, "a").Equals(Ids(1, "a")));
			Assert.False(Ids(1, "a").Equals(Ids("a", 1)));
			Assert.False(Ids(1, "a").Equals(Ids(1, "a", 2)));
			Assert.False(Ids(1).Equals(1));
		}

		[Fact]
		public void HashIgnoresOrder() {
			Assert.Equal(Ids(1, 2).GetHashCode(), Ids(2, 1).GetHashCode());
		}

		[Fact]
		public void CompareToStopsAtTheFirstDifference() {
			IComparable ids = Ids(1, 9);
			Assert.True(ids.CompareTo(Ids(2, 0)) < 0);
			// Example: 1 ties with 1, then 9 is greater than 3, so the result is positive.
			Assert.True(ids.CompareTo(Ids(1, 3)) > 0);
			Assert.Equal(0, ids.CompareTo(Ids(1, 9)));
		}

		[Fact]
		public void CompareToANullArgumentThrows() {
			IComparable ids = Ids(1);
			Assert.Throws<ArgumentException>(() => ids.CompareTo(null));
		}
	}
}
