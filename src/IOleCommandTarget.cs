/*
 * Declares IOleCommandTarget for COM interop. Calls reach QueryStatus and Exec by their slot order
 * after IUnknown, so reordering the members breaks them.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient
{
	/// <summary>  Allows a client to send commands to the embedded object
	/// hosted in a container (HTA or UniBC).
	/// </summary>
	[ComImport, Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleCommandTarget
	{
		/// <summary>
		/// cCmds supplies the element count that SizeParamIndex=1 uses to marshal prgCmds as an
		/// array.
		/// </summary>
		void QueryStatus(ref System.Guid pguidCmdGroup,//REFGUID
			uint cCmds ,  // number of supported commands
			[In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)]OLECMD[] prgCmds,
			ref OLECMDTEXT CmdText);
		
		[ return: MarshalAs(UnmanagedType.I4)]
		int Exec(
			 ref System.Guid pguidCmdGroup, 
			 uint nCmdId, 
			 uint nCmdExecOpt,
			 ref System.Object pvaIn, 
			 ref System.Object  pvaOut); 
	}
}
