/*
 * Gives the registry the with-cache provider key, with MeanSchemaGeneration returning false.
 */
namespace DevExpress.Xpo.DB.Helpers {
	public class MSSqlServer2005WithCacheProviderFactory : MSSqlProviderFactory {
		public override string ProviderKey { get { return MSSql2005SqlDependencyCacheRoot.XpoProviderTypeString_WithCache; } }
		public override bool MeanSchemaGeneration { get { return false; } }
	}
}
