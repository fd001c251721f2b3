/*
 * Creates Microsoft SQL Server data stores, either by passing straight to MSSqlConnectionProvider
 * or by first building a connection string from named parameters. It also reports which connection
 * fields and features the provider supports. It lists the user databases on a server by querying
 * the master catalogue.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DevExpress.Xpo.DB.Helpers;

namespace DevExpress.Xpo.DB {
	public class MSSqlProviderFactory : ProviderFactory {
		public override IDataStore CreateProviderFromConnection(System.Data.IDbConnection connection, DevExpress.Xpo.DB.AutoCreateOption autoCreateOption) {	
			return MSSqlConnectionProvider.CreateProviderFromConnection(connection, autoCreateOption);
		}
		public override IDataStore CreateProviderFromString(string connectionString, DevExpress.Xpo.DB.AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {			
			return MSSqlConnectionProvider.CreateProviderFromString(connectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
		}
		/// <summary>
		/// Returns null with an empty dispose array when required parameters are missing. Server
		/// and database are always required, and userid and password are also required unless
		/// integrated security is on.
		/// </summary>
		public override IDataStore CreateProvider(Dictionary<string, string> parameters, DevExpress.Xpo.DB.AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect) {
			string connectionString;
			bool useIntegratedSecurity = false;
			if(parameters.ContainsKey("useIntegratedSecurity")) {
				// Convert.ToBoolean accepts only text that parses as true or false and throws on
				// anything else.
				useIntegratedSecurity = Convert.ToBoolean(parameters["useIntegratedSecurity"]);
            }
			if(useIntegratedSecurity) {
				if(!parameters.ContainsKey("server") || !parameters.ContainsKey("database")) {
					objectsToDisposeOnDisconnect = new IDisposable[0];
                    return null;
				}
				connectionString =
					MSSqlConnectionProvider.GetConnectionString(
					parameters["server"],
					parameters["database"]);
			} else {
				if(!parameters.ContainsKey("server") || !parameters.ContainsKey("database") || !parameters.ContainsKey("userid") || !parameters.ContainsKey("password")) {
					objectsToDisposeOnDisconnect = new IDisposable[0];
                    return null;
                }
				connectionString =
					MSSqlConnectionProvider.GetConnectionString(
					parameters["server"],
					parameters["userid"],
					parameters["password"],
					parameters["database"]);
			}
			ConnectionStringParser helper = new ConnectionStringParser(connectionString);
			// Any XpoProvider part is removed before the string is passed to
			// CreateProviderFromString.
			helper.RemovePartByName("XpoProvider");
			return CreateProviderFromString(helper.GetConnectionString(), autoCreateOption, out objectsToDisposeOnDisconnect);
		}
		/// <summary>
		/// These flags tell callers which connection fields apply: a user name, a password,
		/// integrated security and a database list.
		/// </summary>
		public override bool HasUserName {
			get { return true; }
		}
		public override bool HasPassword {
			get { return true; }
		}
		public override bool HasIntegratedSecurity {
			get { return true; }
		}
        public override bool HasMultipleDatabases {
            get { return true; }
        }
        public override bool IsServerbased { 
			get { return true; }
		}
		public override bool IsFilebased { 
			get { return false; }
		}
		public override string ProviderKey {
			get { return "MSSqlServer"; }
		}
		/// <summary>
		/// An empty userid selects Windows authentication through SSPI instead of a SQL login.
		/// </summary>
		private string GetConnectionString(string server, string userid, string password) {
            if(String.IsNullOrEmpty(userid)) return String.Format("data source={0};integrated security=SSPI", server);
			return String.Format("data source={0};user id={1};password={2}", server, userid, password);
		}
        public override string[] GetDatabases(string server, string userid, string password) {
			// A missing server or a failed connection gives an empty array rather than an error.
			if(string.IsNullOrEmpty(server)) 
                return new string[] {};
			using(SqlConnection connection = new SqlConnection(GetConnectionString(server, userid, password))) {
				try {
					connection.Open();
				}	
				catch {
					return new string[] {};
				}
				// sysdatabases lists every database on the server, and the loop below skips the
				// system ones and pubs.
				using(SqlCommand command = new SqlCommand("select name from master..sysdatabases", connection)) {
                    using(SqlDataReader reader = command.ExecuteReader()) {
						List<string> dbs = new List<string>();
                        while(reader.Read()) {
							string name = reader.GetString(0);
                            if(name != "master" && 
								name != "model" && 
								name != "tempdb" &&
								name != "msdb" &&
								name != "pubs")
								dbs.Add(name);
                        }
						connection.Close();
						return dbs.ToArray();
					}
				}
			}
		}
        /// <summary>
        /// There is no file filter because this provider is server-based rather than file-based.
        /// </summary>
        public override string FileFilter {
            get { return null; }
        }
        public override bool MeanSchemaGeneration {
            get { return true; }
        }
    }
}
