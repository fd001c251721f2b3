/*
 * Splits a sequence of statements into batches and returns a map from start index to batch length.
 * Each position first gets the shared list of every index that holds an equal statement. Then, for
 * lengths five down to two, runs of that length that repeat often enough within nearby stretches
 * are picked greedily, and their positions are cleared. What is left is batched last: runs of
 * statements that occur only once go into chunks of at most three, and repeated statements each go
 * alone.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.Xpo.DB {
	public class BatchBreaker {
		public const int MaxRepeatableBatchLength = 5;
		public const int MaxUniqueBatchLength = 3;
		public const int CacheCapacityThreshold = 16;
		/// <summary>
		/// Grows with the square of the length: a length of 2 needs 32 appearances, and a length of
		/// 5 needs 200.
		/// </summary>
		public static int GetMinBatchesAppearancesInSequence(int batchLength) {
			return batchLength * batchLength * 8;
		}
		public static Dictionary<int, int> Do<T>(IList<T> list, IEqualityComparer<T> comparer) {
			BatchBreaker b = new BatchBreaker(CreateBrickList<T>(list, comparer));
			b.Do();
			return b.Result;
		}
		void Do() {
			// Longer lengths go first, so the positions they claim are already null for shorter
			// lengths and for the final pass.
			for(int i = MaxRepeatableBatchLength; i > 1; i--) {
				ProcessPanelsOfLength(i);
			}
			ProcessSingleStatemetDupesAndUniques();
		}
		protected readonly List<List<int>> Bricks;
		protected readonly Dictionary<int, int> Result;
		BatchBreaker(List<List<int>> bricks) {
			this.Bricks = bricks;
			this.Result = new Dictionary<int, int>(Bricks.Count);
		}
		/// <summary>
		/// Equal statements share one list object, so list identity stands for statement equality,
		/// and the list's Count is how often that statement occurs.
		/// </summary>
		static List<List<int>> CreateBrickList<T>(IList<T> dmlStatements, IEqualityComparer<T> comparer) {
			Dictionary<T, List<int>> dupes = new Dictionary<T, List<int>>(dmlStatements.Count, comparer);
			List<List<int>> result = new List<List<int>>(dmlStatements.Count);
			for(int i = 0; i < dmlStatements.Count; i++) {
				T stmt = dmlStatements[i];
				List<int> appearances;
				if(!dupes.TryGetValue(stmt, out appearances)) {
					appearances = new List<int>();
					dupes.Add(stmt, appearances);
				}
				appearances.Add(i);
				result.Add(appearances);
			}
			return result;
		}
		class Panel : List<List<int>> {
			public class Comparer : IEqualityComparer<Panel> {
				Comparer() { }
				public bool Equals(Panel x, Panel y) {
					if(x.Count != y.Count) return false;
					for(int i = 0; i < x.Count; i++) {
						// Compares the shared lists by identity, so equal panels hold the same
						// statement sequence.
						if(!object.ReferenceEquals(x[i], y[i])) return false;
					}
					return true;
				}
				public int GetHashCode(Panel obj) {
					int result = 0;
					for(int i = 0; i < obj.Count; i++) {
						result = result ^ obj[i].GetHashCode();
					}
					return result;
				}
				public static Comparer Instance = new Comparer();
			}
			public List<int> Locations = new List<int>();
			public Panel(List<List<int>> window)
				: base(window) {
			}
		}
		void ProcessPanelsOfLength(int len) {
			int appearancesNeeded = GetMinBatchesAppearancesInSequence(len);
			// A length of 2 needs at least 64 positions, and a length of 5 needs at least 1000.
			if(Bricks.Count < len * appearancesNeeded) return;
			Dictionary<Panel, Panel> dupes = new Dictionary<Panel, Panel>(Bricks.Count, Panel.Comparer.Instance);
			Panel[] panelMap = new Panel[Bricks.Count];
			List<List<int>> window = new List<List<int>>();
			for(int i = 0; i < Bricks.Count; i++) {
				List<int> cur = Bricks[i];
				// A position that is already batched or too rare breaks the run of eligible
				// positions.
				if(cur == null || cur.Count < appearancesNeeded) {
					window.Clear();
				} else {
					window.Add(cur);
					if(window.Count >= len) {
						if(window.Count > len)
							window.RemoveAt(0);
						// The window is reused on every step, so the panel copies it before it
						// serves as a key.
						Panel panelKey = new Panel(window);
						Panel panel;
						if(!dupes.TryGetValue(panelKey, out panel)) {
							panel = panelKey;
							dupes.Add(panel, panel);
						}
						int loc = i - len + 1;
						panel.Locations.Add(loc);
						panelMap[loc] = panel;
					}
				}
			}
			while(true) {
				Panel currentBestPanel = null;
				int currentBestScore = int.MinValue;
				// The keys are copied because panels left empty are removed from the dictionary
				// inside this loop.
				foreach(var panel in new List<Panel>(dupes.Keys)) {
					int score = 0;
					for(int pos = panel.Locations.Count - 1; pos >= 0; pos--) {
						int cacheSequenceLength = pos;
						// Walks back from pos while neighbouring occurrences are at most 16 apart,
						// which gives the cluster that ends at pos.
						while(cacheSequenceLength > 0) {
							if(panel.Locations[cacheSequenceLength] - panel.Locations[cacheSequenceLength - 1] > CacheCapacityThreshold)
								break;
							cacheSequenceLength--;
						}
						int cnt = 0;
						int prev = int.MinValue;
						for(int i = cacheSequenceLength; i <= pos; i++) {
							int loc = panel.Locations[i];
							// Counts only occurrences that do not overlap: for length 2 at 0, 1, 2
							// and 3, it counts 0 and 2.
							if(loc < prev + panel.Count) continue;
							prev = loc;
							cnt++;
						}
						// A cluster with too few counted occurrences is dropped, and its positions
						// are freed in panelMap.
						if(cnt < appearancesNeeded) {
							for(int iForRemoval = pos; iForRemoval >= cacheSequenceLength; iForRemoval--) {
								int loc = panel.Locations[iForRemoval];
								panelMap[loc] = null;
								panel.Locations.RemoveAt(iForRemoval);
							}
						} else {
							score += cnt;
						}
						pos = cacheSequenceLength;
					}
					if(panel.Locations.Count == 0) {
						dupes.Remove(panel);
					} else if(score >= currentBestScore) {
						// When scores tie, the panel whose first occurrence is earliest wins.
						if(score != currentBestScore || panel.Locations[0] <= currentBestPanel.Locations[0]) {
							currentBestPanel = panel;
							currentBestScore = score;
						}
					}
				}
				if(currentBestPanel == null) return;
				do {
					int bestLoc = currentBestPanel.Locations[0];
					int start = bestLoc - len + 1;
					if(start < 0) start = 0;
					// Clears every occurrence that overlaps the chosen one, including the chosen
					// one itself, so the do loop ends once the best panel has no occurrences left.
					for(int i = start; i < bestLoc + len; i++) {
						Panel covering = panelMap[i];
						if(covering == null) continue;
						panelMap[i] = null;
						covering.Locations.Remove(i);
						if(covering.Locations.Count == 0) dupes.Remove(covering);
					}
					for(int i = bestLoc; i < bestLoc + len; i++) {
						Bricks[i] = null;
					}
					Result.Add(bestLoc, len);
				} while(currentBestPanel.Locations.Count > 0);
			}
		}
		void ProcessSingleStatemetDupesAndUniques() {
			int currentStart = -1;
			for(int i = 0; i < Bricks.Count; i++) {
				var current = Bricks[i];
				Bricks[i] = null;
				if(current == null) {
					FlushUniques(ref currentStart, i);
				} else if(current.Count == 1) {
					if(currentStart < 0) {
						currentStart = i;
					}
				} else {
					FlushUniques(ref currentStart, i);
					// A repeated statement that no panel claimed becomes its own batch of one.
					Result.Add(i, 1);
				}
			}
			FlushUniques(ref currentStart, Bricks.Count);
		}
		void FlushUniques(ref int currentStart, int i) {
			if(currentStart < 0) return;
			// Splits a run into chunks of three: a start of 4 and an i of 11 give (4,3), (7,3) and
			// then (10,1).
			while(i - currentStart > MaxUniqueBatchLength) {
				Result.Add(currentStart, MaxUniqueBatchLength);
				currentStart += MaxUniqueBatchLength;
			}
			Result.Add(currentStart, i - currentStart);
			currentStart = -1;
		}
	}
}
