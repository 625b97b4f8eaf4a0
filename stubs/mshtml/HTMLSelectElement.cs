// Stands in for the browser's page model: a select element with its options (select-one, or
// select-multiple when it has the multiple attribute).
using System;
using System.Collections.Generic;

namespace mshtml
{
	public class HTMLSelectElement : HTMLElement, IHTMLSelectElement
	{
		internal HTMLSelectElement(HTMLDocument doc) : base(doc, "SELECT")
		{
		}

		private List<HTMLOptionElement> options()
		{
			List<HTMLElement> all = new List<HTMLElement>();
			collect(all);
			return all.FindAll(el => el is HTMLOptionElement).ConvertAll(el => (HTMLOptionElement)el);
		}

		public String type
		{
			get { return attrs.ContainsKey("multiple") ? "select-multiple" : "select-one"; }
		}

		// the first selected option's value; a select-one shows its first option when none is selected
		public String value
		{
			get
			{
				List<HTMLOptionElement> list = options();
				foreach (HTMLOptionElement option in list)
				{
					if (option.selected)
						return option.value;
				}
				// A select-one falls back to its first option here whatever its size; in browsers
				// a list box (size above 1) with no selected option has the value "" instead.
				return list.Count > 0 && type == "select-one" ? list[0].value : "";
			}
			set
			{
				foreach (HTMLOptionElement option in options())
				{
					if (option.value == value)
						option.selected = true;
					else if (type == "select-one")
						option.selected = false;
				}
			}
		}

		public int size
		{
			get { return attrs.ContainsKey("size") ? Convert.ToInt32(attrs["size"]) : 0; }
			set { attrs["size"] = value; }
		}

		public int length
		{
			get { return options().Count; }
			set
			{
				List<HTMLOptionElement> list = options();
				for (int i = value; i < list.Count; i++)
					list[i].parent.children.Remove(list[i]);
				for (int i = list.Count; i < value; i++)
					base.add(new HTMLOptionElement(doc), -1);
			}
		}

		public Object item(Object name, Object index)
		{
			return new HTMLElementCollection(options().ConvertAll(o => (HTMLElement)o)).item(name, index);
		}

		public void add(IHTMLElement element, Object before)
		{
			base.add(element, before is int ? (int)before : -1);
		}

		public override Object getAttribute(String strAttributeName, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "type":
					return type;
				case "value":
					return value;
			}
			return base.getAttribute(strAttributeName, lFlags);
		}

		public override void setAttribute(String strAttributeName, Object AttributeValue, int lFlags)
		{
			if (strAttributeName.Equals("value", StringComparison.OrdinalIgnoreCase))
				value = Convert.ToString(AttributeValue);
			else
				base.setAttribute(strAttributeName, AttributeValue, lFlags);
		}
	}
}
