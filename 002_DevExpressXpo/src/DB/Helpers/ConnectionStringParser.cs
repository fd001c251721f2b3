namespace DevExpress.Xpo.DB.Helpers {
	using System;
	using System.Collections.Generic;
	/// <summary>
	/// The name=value parts of a connection string, in their order; names match in any case.
	/// </summary>
	public class ConnectionStringParser {
		readonly List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();
		public ConnectionStringParser(string connectionString) {
			foreach(string part in connectionString.Split(';')) {
				int eq = part.IndexOf('=');
				if(eq < 0) continue;
				parts.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim(), part.Substring(eq + 1).Trim()));
			}
		}
		/// <summary>
		/// The value of the part, or null when there is none.
		/// </summary>
		public string GetPartByName(string partName) {
			foreach(KeyValuePair<string, string> part in parts)
				if(String.Equals(part.Key, partName, StringComparison.OrdinalIgnoreCase)) return part.Value;
			return null;
		}
		public void RemovePartByName(string partName) {
			parts.RemoveAll(part => String.Equals(part.Key, partName, StringComparison.OrdinalIgnoreCase));
		}
		public string GetConnectionString() {
			List<string> result = new List<string>();
			foreach(KeyValuePair<string, string> part in parts)
				result.Add(part.Key + "=" + part.Value);
			return String.Join(";", result.ToArray());
		}
	}
}
