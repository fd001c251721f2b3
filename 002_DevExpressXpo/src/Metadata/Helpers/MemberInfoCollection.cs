namespace DevExpress.Xpo.Metadata.Helpers {
	using System.Collections.Generic;
	using DevExpress.Xpo.Exceptions;
	/// <summary>
	/// A member path from a class: each member is looked up in the class the one before it points to.
	/// </summary>
	public class MemberInfoCollection : List<XPMemberInfo> {
		public MemberInfoCollection(XPClassInfo classInfo, params XPMemberInfo[] members) : base(members) { }
		/// <summary>
		/// A dotted path; a trailing "!" asks for a reference's key and still ends at the reference.
		/// </summary>
		public MemberInfoCollection(XPClassInfo classInfo, string path) {
			XPClassInfo current = classInfo;
			foreach(string name in path.TrimEnd('!').Split('.')) {
				XPMemberInfo member = current == null ? null : current.GetMember(name);
				if(member == null)
					throw new PropertyMissingException(current == null ? classInfo.FullName : current.FullName, name);
				Add(member);
				current = member.ReferenceType;
			}
		}
	}
}
