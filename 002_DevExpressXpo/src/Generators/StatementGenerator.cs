namespace DevExpress.Xpo.Generators {
	/// <summary>
	/// Turns a persistent class and its criteria into the statements a store runs.
	/// </summary>
	public static class StatementGenerator {
	}
}
