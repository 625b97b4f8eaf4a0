/*
 * Declares the COM interface IParseDisplayName under its GUID, the base of IOleContainer.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
	[ComImport, Guid("0000011a-0000-0000-C000-000000000046"), System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IParseDisplayName
	{
		void ParseDisplayName([In, MarshalAs(UnmanagedType.Interface)] Object pbc,
							  [In, MarshalAs(UnmanagedType.LPWStr)] System.String pszDisplayName,
							  [Out] out int pchEaten,
							  [Out, MarshalAs(UnmanagedType.Interface)] out Object ppmkOut);
	}
}
