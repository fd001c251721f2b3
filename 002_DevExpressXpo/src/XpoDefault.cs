namespace DevExpress.Xpo {
	using System;
	using DevExpress.Xpo.DB;
	using DevExpress.Xpo.DB.Helpers;
	public static class XpoDefault {
		/// <summary>
		/// The data layer that sessions made without one use.
		/// </summary>
		public static IDataLayer DataLayer;
		/// <summary>
		/// IN lists take only these lengths, so few distinct statements are written.
		/// </summary>
		static readonly int[] terminalInSizes = { 1, 2, 3, 4, 5, 8, 16, 32, 64, 128, 256 };
		public const int MaxInSize = 256;
		/// <summary>
		/// The largest allowed IN-list length not above size; 0 for no items.
		/// </summary>
		public static int GetTerminalInSize(int size) {
			int result = 0;
			foreach(int allowed in terminalInSizes) {
				if(allowed > size) break;
				result = allowed;
			}
			return result;
		}
		/// <summary>
		/// The store that the provider named by the XpoProvider part makes from the rest of the
		/// string; SQL Server's provider is always registered.
		/// </summary>
		public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			MSSqlConnectionProvider.Register();
			ConnectionStringParser parser = new ConnectionStringParser(connectionString);
			string providerKey = parser.GetPartByName("XpoProvider");
			DataStoreCreationFromStringDelegate createFromString = DataStoreBase.GetDataStoreProvider(providerKey);
			if(createFromString == null) throw new ArgumentException("No store provider is registered under '" + providerKey + "'.", "connectionString");
			parser.RemovePartByName("XpoProvider");
			return createFromString(parser.GetConnectionString(), autoCreateOption, out objectsToDisposeOnDisconnect);
		}
	}
}
