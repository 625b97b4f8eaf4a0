// Stands in for the browser's page model: the body element; its client area is the window's.
using System;

namespace mshtml
{
	public class HTMLBodyElement : HTMLElement, IHTMLBodyElement
	{
		internal HTMLBodyElement(HTMLDocument doc) : base(doc, "BODY")
		{
		}

		public String background
		{
			get { return attr("background"); }
			set { attrs["background"] = value; }
		}

		public String bgColor
		{
			get { return attr("bgcolor"); }
			set { attrs["bgcolor"] = value; }
		}

		public override int clientWidth
		{
			get { return doc.win.width; }
		}

		public override int clientHeight
		{
			get { return doc.win.height; }
		}
	}
}
