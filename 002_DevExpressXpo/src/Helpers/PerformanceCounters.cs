/*
 * Keeps process-wide counters as static fields. Each Counter holds a long that is read and changed
 * only through Interlocked, so threads update it without a lock and a 32-bit process never reads
 * half a value.
 */
using System.Threading;
namespace DevExpress.Xpo.Helpers {
	/// <summary>
	/// Counts in process what the cache and the cache root do.
	/// </summary>
	public static class PerformanceCounters {
		public static readonly Counter ObjectsInCache = new Counter();
		public static readonly Counter ObjectsInCacheAdded = new Counter();
		public static readonly Counter ObjectsInCacheRemoved = new Counter();
		public static readonly Counter MSSql2005CacheRootDependencyTriggered = new Counter();
		public static readonly Counter MSSql2005CacheRootDependencyEstablished = new Counter();
		public sealed class Counter {
			long value;
			public long Value { get { return Interlocked.Read(ref value); } }
			public void Increment() {
				Increment(1);
			}
			public void Increment(long by) {
				Interlocked.Add(ref value, by);
			}
			public void Decrement(long by) {
				// Subtracts by; a negative by adds.
				Interlocked.Add(ref value, -by);
			}
		}
	}
}
