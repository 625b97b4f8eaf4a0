// Stands in for the browser's element collections (document.all, forms, scripts, tags(...)):
// item finds by position, or by id or name and the index among the elements that match.
using System;
using System.Collections.Generic;

namespace mshtml
{
	public class HTMLElementCollection : IHTMLElementCollection
	{
		private readonly List<HTMLElement> list;

		internal HTMLElementCollection(List<HTMLElement> list)
		{
			this.list = list;
		}

		public int length
		{
			get { return list.Count; }
		}

		public Object item(Object name, Object index)
		{
			if (name is int)
				return (int)name >= 0 && (int)name < list.Count ? list[(int)name] : null;
			int skip = index is int ? (int)index : 0;
			foreach (HTMLElement el in list)
			{
				if ((el.id == (String)name || Equals(el.getAttribute("name", 0), name)) && skip-- == 0)
					return el;
			}
			return null;
		}

		public Object tags(Object tagName)
		{
			return new HTMLElementCollection(list.FindAll(el => el.tagName.Equals((String)tagName, StringComparison.OrdinalIgnoreCase)));
		}
	}
}
