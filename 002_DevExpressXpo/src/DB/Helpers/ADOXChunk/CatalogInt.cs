/*
 * Declares a COM interop interface, reached through IDispatch, exposing one Create method that
 * accepts a connection string.
 */
namespace DevExpress.Xpo.DB.Helpers.ADOXChunk {
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.Win32;
	[ComImport, Guid("00000603-0000-0010-8000-00AA006D2EA4"), TypeLibType(TypeLibTypeFlags.FLicensed), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface CatalogInt {
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(6)]
		object Create([In] string connectString);
	}
}
