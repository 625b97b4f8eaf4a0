// Stands in for the browser's document: the in-memory page of a window, read from the page's text,
// with its elements, active element, selection, title, cookies and document-level event handlers.
using System;
using System.Collections.Generic;
using System.Text;

namespace mshtml
{
	public class HTMLDocument : IHTMLDocument2, IHTMLDocument3, IHTMLDOMNode
	{
		internal readonly HTMLWindow win;
		internal readonly Dictionary<String, List<Object>> handlers = new Dictionary<String, List<Object>>(StringComparer.OrdinalIgnoreCase);
		private readonly String location;
		private readonly StringBuilder written = new StringBuilder();
		private bool writing;
		private HTMLElement root;
		private HTMLElement active;
		private HTMLElement selected;
		private String titleText;

		// reads the page into the window, which then runs the page's scripts
		public HTMLDocument(HTMLWindow win, String url, String html)
		{
			this.win = win;
			location = url;
			load(html);
			win.setDocument(this);
		}

		private void load(String html)
		{
			active = selected = null;
			List<Object> nodes = HTMLParser.parse(this, html);
			HTMLElement found = (HTMLElement)nodes.Find(node => node is HTMLElement && ((HTMLElement)node).tagName == "HTML");
			root = found ?? new HTMLElement(this, "HTML");
			if (found == null)
				nodes.ForEach(node => root.add(node, -1));
			if (body == null)
				root.add(new HTMLBodyElement(this), -1);
			if (found != null)
				nodes.FindAll(node => node != found).ForEach(node => ((HTMLElement)body).add(node, -1));
			HTMLElement title = elements().Find(el => el.tagName == "TITLE");
			titleText = title == null ? "" : title.innerText.Trim();
		}

		internal List<HTMLElement> elements()
		{
			List<HTMLElement> list = new List<HTMLElement>();
			root.collect(list);
			return list;
		}

		// the element takes the focus (and the selection): blur and focus follow as events
		internal void setActive(HTMLElement el)
		{
			if (active == el)
				return;
			HTMLElement previous = active;
			active = selected = el;
			if (previous != null)
				win.post(new HTMLEventObj("blur", previous));
			win.post(new HTMLEventObj("focus", el));
		}

		internal void setSelection(HTMLElement el)
		{
			selected = el;
		}

		public IHTMLWindow2 parentWindow
		{
			get { return win; }
		}

		public IHTMLElementCollection all
		{
			get { return new HTMLElementCollection(elements()); }
		}

		public IHTMLElementCollection forms
		{
			get { return (IHTMLElementCollection)all.tags("FORM"); }
		}

		public IHTMLElementCollection scripts
		{
			get { return (IHTMLElementCollection)all.tags("SCRIPT"); }
		}

		public FramesCollection frames
		{
			get { return new HTMLFramesCollection((HTMLElementCollection)all.tags("IFRAME")); }
		}

		public IHTMLElement body
		{
			get { return elements().Find(el => el is HTMLBodyElement); }
		}

		public IHTMLElement activeElement
		{
			get { return active ?? body; }
		}

		public IHTMLSelectionObject selection
		{
			get { return new HTMLSelectionObject(selected ?? (HTMLElement)activeElement); }
		}

		public String title
		{
			get { return titleText; }
			set { titleText = value; }
		}

		// "name=value; ..." of the cookies the browser keeps; setting one takes its first "name=value"
		public String cookie
		{
			get { return win.cookies(); }
			set { win.setCookie(value.Split(';')[0]); }
		}

		public String readyState
		{
			get { return writing ? "loading" : "complete"; }
		}

		// the model reads every page as UTF-8
		public String charset
		{
			get { return "utf-8"; }
		}

		public String url
		{
			get { return location; }
		}

		public IHTMLElement createElement(String eTag)
		{
			return HTMLElement.create(this, eTag);
		}

		// the first write after the page is loaded opens it anew; close ends the writing
		public void write(String text)
		{
			if (!writing)
				written.Length = 0;
			writing = true;
			written.Append(text);
			load(written.ToString());
		}

		public void close()
		{
			writing = false;
		}

		public void attachEvent(String eventName, Object pdisp)
		{
			HTMLWindow.attach(handlers, eventName, pdisp);
		}

		public void appendChild(IHTMLDOMNode newChild)
		{
			root.add(newChild, -1);
		}
	}
}
