namespace DevExpress.Xpo {
	using System;
	using DevExpress.Xpo.Metadata;
	/// <summary>
	/// The stored record of a persistent class, by assembly and type name.
	/// </summary>
	public sealed class XPObjectType : XPBaseObject, IXPOServiceClass {
		[Key(true)]
		public int Oid = -1;
		public string TypeName;
		public string AssemblyName;
		public XPObjectType(Session session) : base(session) { }
		public XPObjectType(Session session, string assemblyName, string typeName) : base(session) {
			this.AssemblyName = assemblyName;
			this.TypeName = typeName;
		}
		/// <summary>
		/// The metadata of the class the record names.
		/// </summary>
		public XPClassInfo TypeClassInfo { get { throw new NotImplementedException(); } }
		/// <summary>
		/// Whether the class the record names can be loaded.
		/// </summary>
		public bool IsValidType { get { throw new NotImplementedException(); } }
	}
}
