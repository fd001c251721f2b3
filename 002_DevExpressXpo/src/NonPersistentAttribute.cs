using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// Keeps a class or member out of the store: a class so marked gets no table of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class NonPersistentAttribute : Attribute {
	}
}
