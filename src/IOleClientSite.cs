/*
 * Declares the COM client-site interface under its GUID. The runtime binds InterfaceIsIUnknown
 * members by slot position after IUnknown, so the method order must stay as written.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
/// <summary> 
/// Provides the means by which an embedded object can obtain information about
/// the client site in which it resides
/// </summary>
	[ComImport, Guid("00000118-0000-0000-C000-000000000046"), System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleClientSite 
	{
		void SaveObject();

		void GetMoniker([In] uint dwAssign,
						[In] uint dwWhichMoniker,
						[Out, MarshalAs(UnmanagedType.Interface)] out Object ppmk);

		/// <summary>
		/// Hands back the container as the IOleContainer interface declared alongside.
		/// </summary>
		void GetContainer([MarshalAs(UnmanagedType.Interface)] out IOleContainer ppContainer);

		void ShowObject();

		void OnShowWindow([In] bool fShow);

		void RequestNewObjectLayout();

	}
}
