// Stands in for the browser's page model: a textarea element; its value starts as the text written
// inside it.
using System;

namespace mshtml
{
	public class HTMLTextAreaElement : HTMLElement, IHTMLTextAreaElement
	{
		internal HTMLTextAreaElement(HTMLDocument doc) : base(doc, "TEXTAREA")
		{
		}

		public String value
		{
			get { return attrs.ContainsKey("value") ? attr("value") : innerText; }
		}

		public override Object getAttribute(String strAttributeName, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "type":
					return "textarea";
				case "value":
					return value;
				case "readonly":
					return flag("readonly");
			}
			return base.getAttribute(strAttributeName, lFlags);
		}

		public IHTMLTxtRange createTextRange()
		{
			return new HTMLTxtRange(this, 0, value.Length);
		}
	}
}
