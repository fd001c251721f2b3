/*
 * Session bound to a component site, whose dictionary is built from that site on first read and
 * then reused.
 */
namespace DevExpress.Xpo.Helpers {
	using DevExpress.Xpo.Metadata;
	using System.ComponentModel;

	[ToolboxItem(false)]
	public sealed class DefaultSession : Session {
		public DefaultSession(System.ComponentModel.ISite site) {
			Site = site;
		}
		public override XPDictionary Dictionary { get { 
				if (dict == null) dict = CreateDesignTimeDictionary(Site); return dict; 
			} }
	}
}
