/*
 * Gives the registry the cache-root provider key, with MeanSchemaGeneration returning false.
 */
namespace DevExpress.Xpo.DB.Helpers {
	public class MSSqlServer2005CacheRootProviderFactory : MSSqlProviderFactory {
		public override string ProviderKey { get { return MSSql2005SqlDependencyCacheRoot.XpoProviderTypeString_CacheRoot; } }
		public override bool MeanSchemaGeneration { get { return false; } }
	}
}
