namespace DevExpress.Xpo {
	using System;
	using System.Reflection;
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
		/// The class the record names, among the assemblies loaded in the AppDomain; null when none is.
		/// </summary>
		Type FindType() {
			foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = assembly.GetName().Name == AssemblyName ? assembly.GetType(TypeName) : null;
				if(type != null) return type;
			}
			return null;
		}
		/// <summary>
		/// The metadata of the class the record names, from the session's dictionary.
		/// </summary>
		public XPClassInfo TypeClassInfo {
			get {
				Type type = FindType();
				return type == null ? null : Session.GetClassInfo(type);
			}
		}
		/// <summary>
		/// Whether the class the record names can be loaded.
		/// </summary>
		public bool IsValidType { get { return FindType() != null; } }
	}
}
