namespace DevExpress.Xpo.Metadata.Helpers {
	using System.Collections.Generic;
	/// <summary>
	/// Member paths, kept in the order they were added.
	/// </summary>
	public class MemberPathCollection : List<MemberInfoCollection> {
	}
}
