using System;
using System.Runtime.InteropServices;

namespace browserClient
{
	
	/// <summary>  The IObjectWithSite interface provides access to (as opposed to
	/// manages) the container  so that an embedded component can navigate to the
	/// containers children, methods and properties.
	/// </summary>
	[ComImport, Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352"), System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IObjectWithSite
{
	
	/// <summary>
	/// Sets the site pointer of the object implementing this interface.
	/// </summary>
	/// <param name="pUnkSite">
	/// [in] site pointer to set for the object.
	/// </param>
	[DispId(1)]
	void  SetSite([In, MarshalAs(UnmanagedType.IUnknown)] Object pUnkSite);
	
	/// <summary>
	/// Returns a site pointer for the object that implements this interface.
	/// </summary>
	/// <param name="riid">
	/// [in] refiid
	/// </param>
	/// <param name="ppvSite">
	/// [out] site pointer.
	/// </param>
	[DispId(2)]
	void  GetSite([In] ref System.Guid riid, [Out] System.IntPtr ppvSite);
}
}
