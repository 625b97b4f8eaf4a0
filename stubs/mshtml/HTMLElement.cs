// Stands in for the browser's page model: an element of the in-memory page (the kind for every tag
// that has no class of its own), with its attributes, style, children and event handlers.
using System;
using System.Collections.Generic;
using System.Text;

namespace mshtml
{
	public class HTMLElement : IHTMLElement, IHTMLElement2, IHTMLElement3, IHTMLDOMNode
	{
		private static readonly String[] VOID_TAGS = { "AREA", "BASE", "BR", "COL", "EMBED", "HR", "IMG", "INPUT", "LINK", "META", "PARAM", "SOURCE", "WBR" };
		private static readonly String[] RAW_TAGS = { "SCRIPT", "STYLE", "XML" };

		internal readonly HTMLDocument doc;
		internal HTMLElement parent;
		internal readonly List<Object> children = new List<Object>();
		internal readonly Dictionary<String, Object> attrs = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<String, List<Object>> handlers = new Dictionary<String, List<Object>>(StringComparer.OrdinalIgnoreCase);
		internal int selStart;
		internal int selEnd;
		private readonly String tag;
		private readonly HTMLStyle styleObj;
		private readonly HTMLStyle currentStyleObj;

		internal HTMLElement(HTMLDocument doc, String tag)
		{
			this.doc = doc;
			this.tag = tag.ToUpperInvariant();
			// Style and currentStyle share one set of properties, so currentStyle shows only what
			// was set on the element itself, unlike the browser, where it is the style cascaded
			// from stylesheets and ancestors.
			Dictionary<String, String> props = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
			styleObj = new HTMLStyle(props, false);
			currentStyleObj = new HTMLStyle(props, true);
		}

		internal static HTMLElement create(HTMLDocument doc, String tag)
		{
			switch (tag.ToUpperInvariant())
			{
				case "INPUT": return new HTMLInputElement(doc);
				case "SELECT": return new HTMLSelectElement(doc);
				case "OPTION": return new HTMLOptionElement(doc);
				case "TEXTAREA": return new HTMLTextAreaElement(doc);
				case "IMG": return new HTMLImgElement(doc);
				case "A": return new HTMLAnchorElement(doc);
				case "BODY": return new HTMLBodyElement(doc);
				case "FORM": return new HTMLFormElement(doc);
				case "TABLE": return new HTMLTableElement(doc);
				case "TR": return new HTMLTableRowElement(doc);
				case "IFRAME": return new HTMLIFrameElement(doc);
				case "XML": return new HTMLXmlElement(doc);
				default: return new HTMLElement(doc, tag);
			}
		}

		internal bool isVoid()
		{
			return Array.IndexOf(VOID_TAGS, tag) >= 0;
		}

		internal bool isRaw()
		{
			return Array.IndexOf(RAW_TAGS, tag) >= 0;
		}

		// the element and all elements under it, in document order
		internal void collect(List<HTMLElement> list)
		{
			list.Add(this);
			foreach (Object child in children)
			{
				if (child is HTMLElement)
					((HTMLElement)child).collect(list);
			}
		}

		internal void add(Object child, int at)
		{
			HTMLElement el = child as HTMLElement;
			if (el != null)
			{
				if (el.parent != null)
					el.parent.children.Remove(el);
				el.parent = this;
			}
			children.Insert(at < 0 ? children.Count : at, child);
		}

		internal static bool isTrue(Object value)
		{
			return value is bool ? (bool)value : value != null && !(value is DBNull) && !"false".Equals(value);
		}

		// the attribute as text, "" when the element has none
		internal String attr(String name)
		{
			Object value;
			return attrs.TryGetValue(name, out value) ? Convert.ToString(value) : "";
		}

		internal bool flag(String name)
		{
			Object value;
			return attrs.TryGetValue(name, out value) && isTrue(value);
		}

		internal static int toPixels(String size)
		{
			int n;
			return size != null && Int32.TryParse(size.Replace("px", "").Trim(), out n) ? n : 0;
		}

		public Object document
		{
			get { return doc; }
		}

		public IHTMLElement parentElement
		{
			get { return parent; }
		}

		/// <summary>
		/// The direct parent here; the browser picks the offset parent by layout, not always the
		/// direct parent.
		/// </summary>
		public IHTMLElement offsetParent
		{
			get { return parent; }
		}

		public IHTMLStyle style
		{
			get { return styleObj; }
		}

		public IHTMLCurrentStyle currentStyle
		{
			get { return currentStyleObj; }
		}

		public String id
		{
			get { return attr("id"); }
		}

		public String tagName
		{
			get { return tag; }
		}

		public String className
		{
			get { return attr("class"); }
			set { attrs["class"] = value; }
		}

		public String title
		{
			get { return attr("title"); }
			set { attrs["title"] = value; }
		}

		public String dir
		{
			get { return attr("dir"); }
		}

		public String readyState
		{
			get { return "complete"; }
		}

		public bool disabled
		{
			get { return flag("disabled"); }
			set { attrs["disabled"] = value; }
		}

		public virtual String innerHTML
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (Object child in children)
					write(sb, child, isRaw());
				return sb.ToString();
			}
			set
			{
				foreach (Object child in children)
				{
					if (child is HTMLElement)
						((HTMLElement)child).parent = null;
				}
				children.Clear();
				insertAdjacentHTML("BeforeEnd", value);
			}
		}

		/// <summary>
		/// Plain concatenation of the text under the element, without the browser's line breaks for
		/// blocks or collapsed whitespace.
		/// </summary>
		public String innerText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (Object child in children)
					sb.Append(child is HTMLElement ? ((HTMLElement)child).innerText : (String)child);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Positions come only from style left and top as whole pixels ("12px" gives 12, "1em" or
		/// none gives 0), where the browser measures the laid-out page.
		/// </summary>
		public int offsetLeft
		{
			get { return toPixels(styleObj.left); }
		}

		public int offsetTop
		{
			get { return toPixels(styleObj.top); }
		}

		/// <summary>
		/// Sizes likewise come only from style width and height, and offset sizes equal client
		/// sizes, whereas the browser measures them from layout, with borders in offset sizes.
		/// </summary>
		public int offsetWidth
		{
			get { return clientWidth; }
		}

		public int offsetHeight
		{
			get { return clientHeight; }
		}

		public virtual int clientWidth
		{
			get { return toPixels(styleObj.width); }
		}

		public virtual int clientHeight
		{
			get { return toPixels(styleObj.height); }
		}

		// the attribute, or the property of that name where the browser answers with the property
		public virtual Object getAttribute(String strAttributeName, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "classname":
					return className;
				case "style":
					return styleObj;
				case "disabled":
					return disabled;
			}
			Object value;
			return attrs.TryGetValue(strAttributeName, out value) ? value : DBNull.Value;
		}

		public virtual void setAttribute(String strAttributeName, Object AttributeValue, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "classname":
					className = Convert.ToString(AttributeValue);
					break;
				case "style":
					styleObj.cssText = Convert.ToString(AttributeValue);
					break;
				default:
					attrs[strAttributeName] = AttributeValue;
					break;
			}
		}

		public void insertAdjacentHTML(String where, String html)
		{
			List<Object> nodes = HTMLParser.parse(doc, html);
			switch (where.ToLowerInvariant())
			{
				case "beforebegin":
					foreach (Object node in nodes)
						parent.add(node, parent.children.IndexOf(this));
					break;
				case "afterbegin":
					for (int i = 0; i < nodes.Count; i++)
						add(nodes[i], i);
					break;
				case "beforeend":
					foreach (Object node in nodes)
						add(node, -1);
					break;
				case "afterend":
					for (int i = nodes.Count - 1; i >= 0; i--)
						parent.add(nodes[i], parent.children.IndexOf(this) + 1);
					break;
				default:
					throw new ArgumentException("insertAdjacentHTML: " + where);
			}
		}

		public void appendChild(IHTMLDOMNode newChild)
		{
			add(newChild, -1);
		}

		public void focus()
		{
			doc.setActive(this);
		}

		public void attachEvent(String eventName, Object pdisp)
		{
			HTMLWindow.attach(handlers, eventName, pdisp);
		}

		public void detachEvent(String eventName, Object pdisp)
		{
			if (handlers.ContainsKey(eventName))
				handlers[eventName].Remove(pdisp);
		}

		private static void write(StringBuilder sb, Object node, bool raw)
		{
			HTMLElement el = node as HTMLElement;
			if (el == null)
			{
				sb.Append(raw ? (String)node : escape((String)node, false));
				return;
			}
			String name = el.tag.ToLowerInvariant();
			sb.Append('<').Append(name);
			foreach (KeyValuePair<String, Object> attr in el.attrs)
				sb.Append(' ').Append(attr.Key).Append("=\"").Append(escape(Convert.ToString(attr.Value), true)).Append('"');
			if (el.styleObj.cssText.Length > 0)
				sb.Append(" style=\"").Append(escape(el.styleObj.cssText, true)).Append('"');
			sb.Append('>');
			if (el.isVoid())
				return;
			foreach (Object child in el.children)
				write(sb, child, el.isRaw());
			sb.Append("</").Append(name).Append('>');
		}

		private static String escape(String text, bool quote)
		{
			text = text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
			return quote ? text.Replace("\"", "&quot;") : text;
		}
	}
}
