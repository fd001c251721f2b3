/*
 * Combines data-layer access and disposal with one extra operation, ClearDatabase, for
 * implementers.
 */
namespace DevExpress.Xpo.Helpers {
	using System;
	public interface IDataLayerForTests : IDataLayer, IDisposable {
		void ClearDatabase();
	}
}
