// Stands in for the page's document as the browser hands it to the client object: the page model's
// document, which is also the container (IOleContainer) of the objects on the page. What a
// container may decline, it declines as not implemented.
using System;
using System.Runtime.InteropServices;
using browserClient;
using mshtml;

namespace browser
{
	public class PageDocument : HTMLDocument, IOleContainer
	{
		private const int E_NOTIMPL = unchecked((int)0x80004001);

		public PageDocument(HTMLWindow win, String url, String html) : base(win, url, html)
		{
		}

		void IParseDisplayName.ParseDisplayName(Object pbc, String pszDisplayName, out int pchEaten, out Object ppmkOut)
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		void IOleContainer.EnumObjects(uint grfFlags, Object IEnumUnknown)
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		void IOleContainer.LockContainer(bool fLock)
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}
	}
}
