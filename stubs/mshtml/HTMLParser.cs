// Stands in for the browser's page reader: reads a page written as XHTML, and the plain HTML that
// innerHTML, insertAdjacentHTML and document.write are given (unquoted attributes, unclosed empty
// tags), into the page model's elements and texts. Script, style and XML island contents are kept
// as they are written.
using System;
using System.Collections.Generic;
using System.Net;

namespace mshtml
{
	internal class HTMLParser
	{
		private readonly HTMLDocument doc;
		private readonly String html;
		private int pos;

		private HTMLParser(HTMLDocument doc, String html)
		{
			this.doc = doc;
			this.html = html ?? "";
		}

		// the top nodes of the text: elements (with their children) and texts
		internal static List<Object> parse(HTMLDocument doc, String html)
		{
			return new HTMLParser(doc, html).read();
		}

		private List<Object> read()
		{
			HTMLElement top = new HTMLElement(doc, "#fragment");
			HTMLElement curr = top;
			while (pos < html.Length)
			{
				// Of the branches below, those for "<!--", "<!" and "<?" skip comments, doctypes
				// and processing instructions without leaving a node, whereas the browser keeps
				// comments in the page as comment nodes.
				if (html[pos] != '<')
				{
					int end = html.IndexOf('<', pos);
					addText(curr, html.Substring(pos, (end < 0 ? html.Length : end) - pos));
					pos = end < 0 ? html.Length : end;
				}
				else if (String.CompareOrdinal(html, pos, "<!--", 0, 4) == 0)
					skipPast("-->");
				else if (pos + 1 < html.Length && (html[pos + 1] == '!' || html[pos + 1] == '?'))
					skipPast(">");
				else if (pos + 1 < html.Length && html[pos + 1] == '/')
				{
					pos += 2;
					String name = readName();
					skipPast(">");
					for (HTMLElement el = curr; el != top; el = el.parent)
					{
						if (el.tagName.Equals(name, StringComparison.OrdinalIgnoreCase))
						{
							curr = el.parent;
							break;
						}
					}
				}
				else
				{
					pos++;
					String name = readName();
					if (name.Length == 0)
					{
						addText(curr, "<");
						continue;
					}
					// No start tag ends an open element by implication: an unclosed p, li, option
					// or td holds the next one as its child, where browsers close it first.
					HTMLElement el = HTMLElement.create(doc, name);
					bool closed = readAttributes(el);
					curr.add(el, -1);
					if (el.isRaw())
					{
						int end = html.IndexOf("</" + name, pos, StringComparison.OrdinalIgnoreCase);
						if (end < 0)
							end = html.Length;
						if (!closed && end > pos)
							el.children.Add(html.Substring(pos, end - pos));
						pos = closed ? pos : end;
						if (!closed)
							skipPast(">");
					}
					else if (!closed && !el.isVoid())
						curr = el;
				}
			}
			List<Object> nodes = new List<Object>(top.children);
			foreach (Object node in nodes)
			{
				if (node is HTMLElement)
					((HTMLElement)node).parent = null;
			}
			return nodes;
		}

		// reads the attributes up to the tag's end; true when the tag closes itself ("/>")
		private bool readAttributes(HTMLElement el)
		{
			while (pos < html.Length)
			{
				skipSpaces();
				if (pos >= html.Length)
					break;
				if (html[pos] == '>')
				{
					pos++;
					return false;
				}
				if (html[pos] == '/')
				{
					pos++;
					if (pos < html.Length && html[pos] == '>')
					{
						pos++;
						return true;
					}
					continue;
				}
				String name = readName();
				if (name.Length == 0)
				{
					pos++;
					continue;
				}
				String value = "";
				skipSpaces();
				if (pos < html.Length && html[pos] == '=')
				{
					pos++;
					skipSpaces();
					int start = pos;
					if (pos < html.Length && (html[pos] == '"' || html[pos] == '\''))
					{
						int end = html.IndexOf(html[pos], pos + 1);
						if (end < 0)
							end = html.Length;
						value = html.Substring(start + 1, end - start - 1);
						pos = Math.Min(end + 1, html.Length);
					}
					else
					{
						while (pos < html.Length && !Char.IsWhiteSpace(html[pos]) && html[pos] != '>')
							pos++;
						value = html.Substring(start, pos - start);
					}
				}
				if (name.Equals("style", StringComparison.OrdinalIgnoreCase))
					el.style.cssText = WebUtility.HtmlDecode(value);
				else
					el.attrs[name] = WebUtility.HtmlDecode(value);
			}
			return false;
		}

		private String readName()
		{
			int start = pos;
			while (pos < html.Length && (Char.IsLetterOrDigit(html[pos]) || html[pos] == '-' || html[pos] == '_' || html[pos] == ':'))
				pos++;
			return html.Substring(start, pos - start);
		}

		private void skipSpaces()
		{
			while (pos < html.Length && Char.IsWhiteSpace(html[pos]))
				pos++;
		}

		private void skipPast(String end)
		{
			int at = html.IndexOf(end, pos, StringComparison.Ordinal);
			pos = at < 0 ? html.Length : at + end.Length;
		}

		private static void addText(HTMLElement parent, String text)
		{
			if (text.Trim().Length > 0)
				parent.add(WebUtility.HtmlDecode(text), -1);
		}
	}
}
