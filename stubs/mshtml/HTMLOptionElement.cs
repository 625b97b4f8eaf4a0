// Stands in for the browser's page model: an option of a select; its value is its text when it has
// no value attribute.
using System;

namespace mshtml
{
	public class HTMLOptionElement : HTMLElement, IHTMLOptionElement
	{
		internal HTMLOptionElement(HTMLDocument doc) : base(doc, "OPTION")
		{
		}

		public bool selected
		{
			get { return flag("selected"); }
			set { attrs["selected"] = value; }
		}

		public String value
		{
			get { return attrs.ContainsKey("value") ? attr("value") : innerText; }
		}

		public override Object getAttribute(String strAttributeName, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "value":
					return value;
				case "selected":
					return selected;
			}
			return base.getAttribute(strAttributeName, lFlags);
		}
	}
}
