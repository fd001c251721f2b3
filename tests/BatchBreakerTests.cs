using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo.DB;
using Xunit;

namespace Tests {
	public class BatchBreakerTests {
		static Dictionary<int, int> Break(IEnumerable<string> statements) {
			return BatchBreaker.Do<string>(statements.ToList(), EqualityComparer<string>.Default);
		}
		static IEnumerable<string> Repeat(string run, int times) {
			return Enumerable.Repeat(run, times).SelectMany(s => s.Select(c => c.ToString()));
		}

		[Fact]
		public void RepeatedRunsAreClaimedBeforeTheLeftoversAreGrouped() {
			// "ab" 32 times is just long enough for runs of two; the three uniques after it stay.
			Dictionary<int, int> result = Break(Repeat("ab", 32).Concat(new[] { "u", "v", "w" }));
			Dictionary<int, int> expected = Enumerable.Range(0, 32).ToDictionary(i => i * 2, i => 2);
			expected.Add(64, 3);
			Assert.Equal(expected, result);
		}

		[Fact]
		public void LeftoversBecomeSingleDupesOrUniqueGroupsOfAtMostThree() {
			Dictionary<int, int> result = Break(new[] { "x", "a", "b", "c", "d", "e", "f", "g", "x" });
			Assert.Equal(new Dictionary<int, int> { { 0, 1 }, { 1, 3 }, { 4, 3 }, { 7, 1 }, { 8, 1 } }, result);
		}

		[Fact]
		public void AListTooShortForARunOfALengthSkipsThatLength() {
			// 31 repetitions give 62 statements, fewer than the 64 a run of two needs.
			Dictionary<int, int> result = Break(Repeat("ab", 31));
			Assert.Equal(Enumerable.Range(0, 62).ToDictionary(i => i, i => 1), result);
		}
	}
}
