namespace DevExpress.Xpo.DB {
	/// <summary>
	/// What a store may create: the database and its tables, the tables only, or nothing.
	/// </summary>
	public enum AutoCreateOption {
		DatabaseAndSchema,
		SchemaOnly,
		None,
		SchemaAlreadyExists,
	}
}
