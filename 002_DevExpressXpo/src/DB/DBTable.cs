namespace DevExpress.Xpo.DB {
	using System.Collections.Generic;
	public enum DBColumnType {
		Boolean,
		Int32,
		Int64,
		Double,
		Decimal,
		DateTime,
		String,
		Guid,
		ByteArray,
	}
	public class DBColumn {
		public string Name;
		public bool IsKey;
		/// <summary>
		/// The store fills the column with the next number when a row is inserted.
		/// </summary>
		public bool IsIdentity;
		public DBColumnType ColumnType;
	}
	/// <summary>
	/// A table as the schema update asks for it: its name and the columns it must have.
	/// </summary>
	public class DBTable {
		public string Name;
		public List<DBColumn> Columns = new List<DBColumn>();
		public DBTable(string name) {
			this.Name = name;
		}
	}
}
