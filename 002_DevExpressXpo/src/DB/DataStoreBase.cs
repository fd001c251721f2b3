namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
	public delegate IDataStore DataStoreCreationFromStringDelegate(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect);
	/// <summary>
	/// The registry of store providers: a delegate per XpoProvider key, and the provider factories.
	/// </summary>
	public static class DataStoreBase {
		static readonly Dictionary<string, DataStoreCreationFromStringDelegate> providers = new Dictionary<string, DataStoreCreationFromStringDelegate>();
		static readonly List<ProviderFactory> factories = new List<ProviderFactory>();
		public static void RegisterDataStoreProvider(string providerKey, DataStoreCreationFromStringDelegate createFromString) {
			lock(providers) {
				providers[providerKey] = createFromString;
			}
		}
		/// <summary>
		/// The delegate registered under the key; null when there is none.
		/// </summary>
		public static DataStoreCreationFromStringDelegate GetDataStoreProvider(string providerKey) {
			lock(providers) {
				DataStoreCreationFromStringDelegate result;
				providers.TryGetValue(providerKey ?? String.Empty, out result);
				return result;
			}
		}
		public static void RegisterFactory(ProviderFactory factory) {
			lock(factories) {
				factories.Add(factory);
			}
		}
	}
}
