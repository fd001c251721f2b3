namespace DevExpress.Xpo.Metadata.Helpers {
	/// <summary>
	/// The service member that marks a row deleted under deferred deletion; its value lives in the
	/// object's custom property store.
	/// </summary>
	public sealed class GCRecordField : XPMemberInfo {
		public const string StaticName = "GCRecord";
		public GCRecordField(XPClassInfo owner) : base(owner, StaticName, typeof(int?)) { }
	}
}
