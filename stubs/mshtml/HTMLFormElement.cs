// Stands in for the browser's page model: a form element; submit sends its controls' names and
// values to its action (POST as a urlencoded body, GET in the query) and loads the answer into the
// window.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace mshtml
{
	public class HTMLFormElement : HTMLElement, IHTMLFormElement
	{
		internal HTMLFormElement(HTMLDocument doc) : base(doc, "FORM")
		{
		}

		public void submit()
		{
			StringBuilder data = new StringBuilder();
			List<HTMLElement> all = new List<HTMLElement>();
			collect(all);
			foreach (HTMLElement el in all)
			{
				String name = el.getAttribute("name", 0) as String;
				HTMLInputElement input = el as HTMLInputElement;
				if (name == null || el.disabled || !(el is HTMLInputElement || el is HTMLSelectElement || el is HTMLTextAreaElement)
					|| (input != null && (input.type == "checkbox" || input.type == "radio") && !input.@checked))
					continue;
				if (data.Length > 0)
					data.Append('&');
				data.Append(WebUtility.UrlEncode(name)).Append('=').Append(WebUtility.UrlEncode((String)el.getAttribute("value", 0)));
			}
			String action = attrs.ContainsKey("action") ? Convert.ToString(attrs["action"]) : doc.url;
			if ("post".Equals(getAttribute("method", 0) as String, StringComparison.OrdinalIgnoreCase))
				doc.win.navigate(action, data.ToString());
			else
				doc.win.navigate(action + (action.Contains("?") ? "&" : "?") + data, null);
		}
	}
}
