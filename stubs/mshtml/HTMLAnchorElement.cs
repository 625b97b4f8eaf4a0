// Stands in for the browser's page model: an a (anchor) element.
using System;

namespace mshtml
{
	public class HTMLAnchorElement : HTMLElement, IHTMLAnchorElement
	{
		internal HTMLAnchorElement(HTMLDocument doc) : base(doc, "A")
		{
		}

		public String href
		{
			get { return attr("href"); }
		}
	}
}
