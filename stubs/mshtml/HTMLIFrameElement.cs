// Stands in for the browser's page model: an iframe element; its window is made when the page
// first asks for it, and shows the page its src names (a blank page without one).
using System;

namespace mshtml
{
	public class HTMLIFrameElement : HTMLElement
	{
		private HTMLWindow contentWindow;

		internal HTMLIFrameElement(HTMLDocument doc) : base(doc, "IFRAME")
		{
		}

		internal HTMLWindow window()
		{
			if (contentWindow == null)
			{
				String name = getAttribute("name", 0) as String;
				contentWindow = new HTMLWindow(doc.win, this, name ?? id);
				String src = getAttribute("src", 0) as String;
				contentWindow.navigate(String.IsNullOrEmpty(src) ? "about:blank" : src, null);
			}
			return contentWindow;
		}
	}
}
