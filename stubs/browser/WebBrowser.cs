// Stands in for the web browser as the site hands it to the client object (IWebBrowser2): it tells
// the page's address (LocationURL); the rest of the interface it declines as not implemented.
using System;
using System.Runtime.InteropServices;
using browserClient;

namespace browser
{
	/// <summary>
	/// Gives the client object only the page address, fixed at construction, through LocationURL.
	/// Every other IWebBrowser2 member throws the exception for E_NOTIMPL, even reads such as Busy,
	/// ReadyState or Document. The browser's own object instead navigates, reports its state and
	/// hands out its document.
	/// </summary>
	internal class WebBrowser : IWebBrowser2
	{
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private readonly String url;

		internal WebBrowser(String url)
		{
			this.url = url;
		}

		public String LocationURL
		{
			get { return url; }
		}

		private static Exception notImplemented()
		{
			return Marshal.GetExceptionForHR(E_NOTIMPL);
		}

		void IWebBrowser2.GoBack() { throw notImplemented(); }
		void IWebBrowser2.GoForward() { throw notImplemented(); }
		void IWebBrowser2.GoHome() { throw notImplemented(); }
		void IWebBrowser2.GoSearch() { throw notImplemented(); }
		void IWebBrowser2.Navigate(String URL, ref Object Flags, ref Object TargetFrameName, ref Object PostData, ref Object Headers) { throw notImplemented(); }
		void IWebBrowser2.Refresh() { throw notImplemented(); }
		void IWebBrowser2.Refresh2(ref Object Level) { throw notImplemented(); }
		void IWebBrowser2.Stop() { throw notImplemented(); }
		Object IWebBrowser2.Application { get { throw notImplemented(); } }
		Object IWebBrowser2.Parent { get { throw notImplemented(); } }
		Object IWebBrowser2.Container { get { throw notImplemented(); } }
		Object IWebBrowser2.Document { get { throw notImplemented(); } }
		bool IWebBrowser2.TopLevelContainer { get { throw notImplemented(); } }
		String IWebBrowser2.Type { get { throw notImplemented(); } }
		float IWebBrowser2.Left { get { throw notImplemented(); } set { throw notImplemented(); } }
		float IWebBrowser2.Top { get { throw notImplemented(); } set { throw notImplemented(); } }
		float IWebBrowser2.Width { get { throw notImplemented(); } set { throw notImplemented(); } }
		float IWebBrowser2.Height { get { throw notImplemented(); } set { throw notImplemented(); } }
		String IWebBrowser2.LocationName { get { throw notImplemented(); } }
		bool IWebBrowser2.Busy { get { throw notImplemented(); } }
		void IWebBrowser2.Quit() { throw notImplemented(); }
		void IWebBrowser2.ClientToWindow(ref int pcx, ref int pcy) { throw notImplemented(); }
		void IWebBrowser2.PutProperty(String Property, Object vtValue) { throw notImplemented(); }
		Object IWebBrowser2.GetProperty(String Property) { throw notImplemented(); }
		String IWebBrowser2.Name { get { throw notImplemented(); } }
		int IWebBrowser2.HWND { get { throw notImplemented(); } }
		String IWebBrowser2.FullName { get { throw notImplemented(); } }
		String IWebBrowser2.Path { get { throw notImplemented(); } }
		bool IWebBrowser2.Visible { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.StatusBar { get { throw notImplemented(); } set { throw notImplemented(); } }
		String IWebBrowser2.StatusText { get { throw notImplemented(); } set { throw notImplemented(); } }
		int IWebBrowser2.ToolBar { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.MenuBar { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.FullScreen { get { throw notImplemented(); } set { throw notImplemented(); } }
		void IWebBrowser2.Navigate2(ref Object URL, ref Object Flags, ref Object TargetFrameName, ref Object PostData, ref Object Headers) { throw notImplemented(); }
		OLECMDF IWebBrowser2.QueryStatusWB(OLECMDID cmdID) { throw notImplemented(); }
		void IWebBrowser2.ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref Object pvaIn, ref Object pvaOut) { throw notImplemented(); }
		void IWebBrowser2.ShowBrowserBar(ref Object pvaClsid, ref Object pvarShow, ref Object pvarSize) { throw notImplemented(); }
		tagREADYSTATE IWebBrowser2.ReadyState { get { throw notImplemented(); } }
		bool IWebBrowser2.Offline { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.Silent { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.RegisterAsBrowser { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.RegisterAsDropTarget { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.TheaterMode { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.AddressBar { get { throw notImplemented(); } set { throw notImplemented(); } }
		bool IWebBrowser2.Resizable { get { throw notImplemented(); } set { throw notImplemented(); } }
	}
}
