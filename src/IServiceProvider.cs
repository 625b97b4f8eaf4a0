/*
 * Declares the COM service provider under its GUID; SetSite asks it for the browser. It is not
 * System.IServiceProvider.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
	[ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IServiceProvider
	{
		void QueryService([In] ref System.Guid guidService,
						  [In] ref System.Guid riid,
						  [Out, MarshalAs(UnmanagedType.Interface)] out Object ppvObject);
	}
}
