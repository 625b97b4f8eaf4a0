/*
 * Declares the COM container interface, derived from IParseDisplayName, which GetContainer
 * returns.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
	[ComImport, Guid("0000011b-0000-0000-C000-000000000046")]
	public interface IOleContainer : IParseDisplayName
	{
        void EnumObjects([In] uint grfFlags, [Out] Object IEnumUnknown);
        void LockContainer([In] bool fLock);
	}
}
