// Stands in for the browser's page model: an img element.
using System;

namespace mshtml
{
	public class HTMLImgElement : HTMLElement, IHTMLImgElement
	{
		internal HTMLImgElement(HTMLDocument doc) : base(doc, "IMG")
		{
		}

		public String src
		{
			get { return attr("src"); }
			set { attrs["src"] = value; }
		}
	}
}
