// Stands in for the browser's text ranges: a stretch [start, end) of a text control's value. The
// page model lays text out in cells of CHAR_WIDTH by LINE_HEIGHT pixels, lines split at "\n".
using System;

namespace mshtml
{
	public class HTMLTxtRange : IHTMLTxtRange, IHTMLTextRangeMetrics2
	{
		private const int CHAR_WIDTH = 8;
		private const int LINE_HEIGHT = 16;
		private readonly HTMLElement el;
		private int start;
		private int end;

		internal HTMLTxtRange(HTMLElement el, int start, int end)
		{
			this.el = el;
			this.start = start;
			this.end = end;
		}

		private String content()
		{
			return el.getAttribute("value", 0) as String ?? "";
		}

		private int clamp(int pos)
		{
			return Math.Max(0, Math.Min(pos, content().Length));
		}

		public String text
		{
			get { return content().Substring(clamp(start), clamp(end) - clamp(start)); }
			set
			{
				String all = content();
				el.setAttribute("value", all.Substring(0, clamp(start)) + value + all.Substring(clamp(end)), 0);
				start = end = clamp(start) + value.Length;
			}
		}

		public IHTMLElement parentElement()
		{
			return el;
		}

		public void select()
		{
			el.selStart = clamp(start);
			el.selEnd = clamp(end);
			el.doc.setSelection(el);
		}

		public void collapse(bool Start)
		{
			if (Start)
				end = start;
			else
				start = end;
		}

		/// <summary>
		/// Unit is not read, here or in moveStart and moveEnd: every count is in characters,
		/// whereas the browser also moves by word, sentence or the whole text for "word",
		/// "sentence" and "textedit".
		/// </summary>
		public int move(String Unit, int Count)
		{
			int from = Count < 0 ? start : end;
			start = end = clamp(from + Count);
			return Math.Abs(start - from);
		}

		public int moveStart(String Unit, int Count)
		{
			int from = start;
			start = clamp(start + Count);
			end = Math.Max(start, end);
			return Math.Abs(start - from);
		}

		public int moveEnd(String Unit, int Count)
		{
			int from = end;
			end = clamp(end + Count);
			start = Math.Min(start, end);
			return Math.Abs(end - from);
		}

		public IHTMLRect getBoundingClientRect()
		{
			String before = content().Substring(0, clamp(start));
			int line = before.Split('\n').Length - 1;
			int column = before.Length - before.LastIndexOf('\n') - 1;
			return new HTMLRect(el.offsetLeft + column * CHAR_WIDTH, el.offsetTop + line * LINE_HEIGHT);
		}
	}
}
