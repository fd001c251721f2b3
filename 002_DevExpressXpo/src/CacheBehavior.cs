namespace DevExpress.Xpo {
	/// <summary>
	/// How a session's cache holds loaded objects; only Weak lets them be collected.
	/// </summary>
	public enum CacheBehavior {
		Default,
		Weak,
		Strong,
	}
}
