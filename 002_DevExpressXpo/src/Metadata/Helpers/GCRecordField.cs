namespace DevExpress.Xpo.Metadata.Helpers {
	/// <summary>
	/// The service member that marks a row deleted under deferred deletion.
	/// </summary>
	public static class GCRecordField {
		public const string StaticName = "GCRecord";
	}
}
