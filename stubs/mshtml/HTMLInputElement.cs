// Stands in for the browser's page model: an input element of any type (text, password, hidden,
// checkbox, radio, button, image, ...); its value and checked state are the properties that
// getAttribute and setAttribute reach, as in the browser.
using System;

namespace mshtml
{
	public class HTMLInputElement : HTMLElement, IHTMLInputElement, IHTMLOptionButtonElement
	{
		internal HTMLInputElement(HTMLDocument doc) : base(doc, "INPUT")
		{
		}

		public String type
		{
			get { return attrs.ContainsKey("type") ? attr("type").ToLowerInvariant() : "text"; }
		}

		public String value
		{
			get { return attrs.ContainsKey("value") ? attr("value") : (type == "checkbox" || type == "radio" ? "on" : ""); }
			set { attrs["value"] = value; }
		}

		public bool @checked
		{
			get { return flag("checked"); }
			set
			{
				attrs["checked"] = value;
				if (value && type == "radio")
				{
					foreach (HTMLElement el in doc.elements())
					{
						HTMLInputElement other = el as HTMLInputElement;
						if (other != null && other != this && other.type == "radio" && Equals(other.getAttribute("name", 0), getAttribute("name", 0)))
							other.attrs["checked"] = false;
					}
				}
			}
		}

		public override Object getAttribute(String strAttributeName, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "type":
					return type;
				case "value":
					return value;
				case "checked":
					return @checked;
				case "readonly":
					return flag("readonly");
			}
			return base.getAttribute(strAttributeName, lFlags);
		}

		public override void setAttribute(String strAttributeName, Object AttributeValue, int lFlags)
		{
			if (strAttributeName.Equals("checked", StringComparison.OrdinalIgnoreCase))
				@checked = isTrue(AttributeValue);
			else
				base.setAttribute(strAttributeName, AttributeValue, lFlags);
		}

		public void select()
		{
			createTextRange().select();
		}

		public IHTMLTxtRange createTextRange()
		{
			return new HTMLTxtRange(this, 0, value.Length);
		}
	}
}
