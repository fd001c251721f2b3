using System;
namespace DevExpress.Xpo {
	/// <summary>
	/// Tells designers whether to list the class or member.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class MemberDesignTimeVisibilityAttribute : Attribute {
		public readonly bool IsVisible;
		public MemberDesignTimeVisibilityAttribute(bool isVisible) {
			this.IsVisible = isVisible;
		}
	}
}
