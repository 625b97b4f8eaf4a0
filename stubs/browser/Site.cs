// Stands in for the browser's site of the client object on the page: GetContainer gives the page's
// document, and QueryService gives the web browser (IWebBrowser2). What a site may decline, it
// declines as not implemented.
using System;
using System.Runtime.InteropServices;
using browserClient;

namespace browser
{
	internal class Site : IOleClientSite, browserClient.IServiceProvider
	{
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
		private readonly PageDocument page;
		private readonly WebBrowser webBrowser;

		internal Site(PageDocument page, WebBrowser webBrowser)
		{
			this.page = page;
			this.webBrowser = webBrowser;
		}

		public void GetContainer(out IOleContainer ppContainer)
		{
			ppContainer = page;
		}

		public void QueryService(ref Guid guidService, ref Guid riid, out Object ppvObject)
		{
			if (guidService != SID_SWebBrowserApp || riid != typeof(IWebBrowser2).GUID)
				throw Marshal.GetExceptionForHR(E_NOINTERFACE);
			ppvObject = webBrowser;
		}

		public void SaveObject()
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		public void GetMoniker(uint dwAssign, uint dwWhichMoniker, out Object ppmk)
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		public void ShowObject()
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		public void OnShowWindow(bool fShow)
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		public void RequestNewObjectLayout()
		{
			throw Marshal.GetExceptionForHR(E_NOTIMPL);
		}
	}
}
