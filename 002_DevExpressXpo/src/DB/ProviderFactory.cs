/*
 * Describes one kind of database to XPO. It offers three ways to build an IDataStore: from an open
 * connection, from a connection string, or from a parameter dictionary. Its properties tell what
 * connecting needs, such as a user name, a password, integrated security, a server or a file. The
 * string and dictionary forms hand back through objectsToDisposeOnDisconnect what the caller must
 * dispose when done.
 */
namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
	using System.Data;
	/// <summary>
	/// Makes stores of one provider and tells what its connections need.
	/// </summary>
	public abstract class ProviderFactory {
		public abstract IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption);
		public abstract IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect);
		public abstract IDataStore CreateProvider(Dictionary<string, string> parameters, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect);
		public abstract bool HasUserName { get; }
		public abstract bool HasPassword { get; }
		public abstract bool HasIntegratedSecurity { get; }
		public abstract bool HasMultipleDatabases { get; }
		public abstract bool IsServerbased { get; }
		public abstract bool IsFilebased { get; }
		public abstract string ProviderKey { get; }
		public abstract string[] GetDatabases(string server, string userid, string password);
		public abstract string FileFilter { get; }
		public abstract bool MeanSchemaGeneration { get; }
	}
}
