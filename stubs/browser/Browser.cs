// Stands in for the web browser that hosts the client: it opens a page (over HTTP, or from its
// text) into the page model, creates the page's client object (ClientManager), gives it its site,
// attaches it to the page's events as the page does and fires the window's load; then it plays the
// user's actions as the browser would fire them, and describes what the page shows. Closing the page
// fires the window's unload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using browserClient;
using mshtml;

namespace browser
{
	public class Browser
	{
		public const String ACTIONS =
			"  click NAME [X Y]        mouse down, focus, mouse up and click on the control (X, Y: where on it)\n" +
			"  type NAME TEXT          focus the control, give it the value TEXT, and change\n" +
			"  key [ctrl+][alt+][shift+]KEY [NAME]\n" +
			"                          key down and up on the control (the focused one without NAME); KEY is a\n" +
			"                          letter, a digit, a key code of 2 or more digits, or tab, enter, esc, space,\n" +
			"                          backspace, pageup, pagedown, end, home, left, up, right, down, insert,\n" +
			"                          delete, f1 ... f12\n" +
			"  confirm yes|no          the answer to the next confirmation (without one: OK)\n" +
			"  wait N                  N seconds pass (timers run)\n" +
			"  script STATEMENT        run the statement as the page's script (and print its value, if any)\n" +
			"  close                   close the page (its unload fires; so it does at the end of the input)\n" +
			"  NAME is a control's id or name, NAME#I the I-th control (from 0) of that name.";
		private static readonly Dictionary<String, int> KEY_CODES = new Dictionary<String, int>
		{
			{ "backspace", 8 }, { "tab", 9 }, { "enter", 13 }, { "esc", 27 }, { "space", 32 }, { "pageup", 33 }, { "pagedown", 34 },
			{ "end", 35 }, { "home", 36 }, { "left", 37 }, { "up", 38 }, { "right", 39 }, { "down", 40 }, { "insert", 45 }, { "delete", 46 }
		};
		private HTMLWindow window;
		private ClientManager client;

		public ClientManager getClientManager()
		{
			return client;
		}

		public void open(String url)
		{
			open(url, fetch(url, null));
		}

		public void open(String url, String pageText)
		{
			String cookies = window == null ? "" : window.document.cookie;
			window = new HTMLWindow(fetch);
			client = null;
			PageDocument page = new PageDocument(window, url, pageText);
			// the browser keeps its cookies from page to page
			foreach (String cookie in cookies.Split(new String[] { "; " }, StringSplitOptions.RemoveEmptyEntries))
				page.cookie = cookie;
			IHTMLElementCollection objects = (IHTMLElementCollection)page.all.tags("OBJECT");
			for (int i = 0; i < objects.length && client == null; i++)
			{
				IHTMLElement obj = (IHTMLElement)objects.item(i, 0);
				if (("clsid:" + typeof(ClientManager).GUID).Equals(obj.getAttribute("classid", 0) as String, StringComparison.OrdinalIgnoreCase))
				{
					client = new ClientManager();
					obj.setAttribute("object", client, 0);
				}
			}
			if (client == null)
				return;
			client.SetSite(new Site(page, new WebBrowser(url)));
			// the key up reaches the client only on the controls it attaches it to itself
			page.attachEvent("onkeydown", client);
			for (int i = 0; i < page.all.length; i++)
			{
				IHTMLElement2 el = (IHTMLElement2)page.all.item(i, 0);
				if (el is IHTMLInputElement || el is IHTMLSelectElement || el is IHTMLTextAreaElement || el is IHTMLAnchorElement)
				{
					el.attachEvent("onfocus", client);
					el.attachEvent("onchange", client);
				}
			}
			window.attachEvent("onload", client);
			window.attachEvent("onunload", client);
			HTMLEventObj load = new HTMLEventObj("load", null);
			load.setAttribute("mySrc", window);
			window.fire(load);
		}

		// plays one action line and describes the page after it
		public String act(String line)
		{
			String[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			HTMLWindow win = window.frontWindow();
			StringBuilder sb = new StringBuilder();
			try
			{
				switch (words.Length == 0 ? "" : words[0])
				{
					case "":
						break;
					case "click":
						String[] at = words.Length > 2 ? words[2].Split(' ') : new String[] { "0", "0" };
						click(win, element(win, words[1]), Int32.Parse(at[0]), Int32.Parse(at[1]));
						break;
					case "type":
						type(win, element(win, words[1]), words.Length > 2 ? words[2] : "");
						break;
					case "key":
						key(win, words[1], words.Length > 2 ? element(win, words[2]) : (HTMLElement)win.document.activeElement);
						break;
					case "confirm":
						window.answer(words[1] == "yes");
						break;
					case "wait":
						window.passTime((int)(Double.Parse(words[1]) * 1000));
						break;
					case "script":
						Object value = window.callJs(line.Trim().Substring(6));
						if (value != null)
							sb.Append("value: ").Append(text(value)).Append('\n');
						break;
					case "close":
						close();
						break;
					default:
						sb.Append("unknown action: ").Append(line).Append("\nactions:\n").Append(ACTIONS).Append('\n');
						break;
				}
			}
			catch (Exception e)
			{
				sb.Append("error: ").Append((e.InnerException ?? e).Message).Append('\n');
			}
			return sb.Append(describe()).ToString();
		}

		// fires the page's unload and closes its window, unless it is closed already; tells whether it was open
		public bool close()
		{
			if (window == null || window.closed)
				return false;
			HTMLEventObj unload = new HTMLEventObj("unload", null);
			unload.setAttribute("mySrc", window);
			window.fire(unload);
			window.close();
			return true;
		}

		// the front window's controls with their values (* marks the focused one), then each of its
		// frames' under the frame's name, its status line, and what was shown to the user since the
		// last description
		public String describe()
		{
			StringBuilder sb = new StringBuilder();
			HTMLWindow win = window.frontWindow();
			if (win != null)
				controls(sb, win, "");
			sb.Append(win == null ? "no window is open" : "status: " + win.status).Append('\n');
			foreach (String message in window.takeMessages())
				sb.Append(message).Append('\n');
			return sb.ToString();
		}

		private static void controls(StringBuilder sb, HTMLWindow win, String indent)
		{
			IHTMLElementCollection all = win.document.all;
			for (int i = 0; i < all.length; i++)
			{
				HTMLElement el = (HTMLElement)all.item(i, 0);
				IHTMLInputElement input = el as IHTMLInputElement;
				if (!(input != null && input.type != "hidden" || el is IHTMLSelectElement || el is IHTMLTextAreaElement))
					continue;
				String name = el.getAttribute("name", 0) as String ?? el.id;
				sb.Append(indent).Append(el == win.document.activeElement ? "* " : "  ").Append(name).Append(": ");
				if (input != null && (input.type == "checkbox" || input.type == "radio"))
					sb.Append(input.@checked ? "[x] " : "[ ] ");
				sb.Append(el.getAttribute("value", 0));
				if (el.disabled)
					sb.Append(" (disabled)");
				if (el.style.visibility == "hidden")
					sb.Append(" (hidden)");
				sb.Append('\n');
			}
			for (int i = 0; i < win.frames.length; i++)
			{
				Object index = i;
				IHTMLWindow2 frame = (IHTMLWindow2)win.frames.item(ref index);
				sb.Append(indent).Append("frame ").Append(frame.name).Append(":\n");
				controls(sb, (HTMLWindow)frame, indent + "  ");
			}
		}

		// a script's value as the page would show it: an array's items separated by commas
		private static String text(Object value)
		{
			if (value is bool)
				return (bool)value ? "true" : "false";
			Array items = value as Array;
			if (items == null)
				return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			List<String> list = new List<String>();
			foreach (Object item in items)
				list.Add(item == null ? "" : text(item));
			return String.Join(",", list.ToArray());
		}

		private static HTMLElement element(HTMLWindow win, String spec)
		{
			int hash = spec.LastIndexOf('#');
			Object el = hash > 0 ? win.document.all.item(spec.Substring(0, hash), Int32.Parse(spec.Substring(hash + 1))) : win.document.all.item(spec, 0);
			if (el == null)
				throw new ArgumentException("no control " + spec + " on the page");
			return (HTMLElement)el;
		}

		private static HTMLEventObj mouse(String type, HTMLElement el, int x, int y)
		{
			HTMLEventObj evt = new HTMLEventObj(type, el);
			evt.button = type == "click" ? 0 : 1;
			evt.offsetX = x;
			evt.offsetY = y;
			evt.clientX = el.offsetLeft + x;
			evt.clientY = el.offsetTop + y;
			return evt;
		}

		// a check box turns over and a radio button is chosen before the click fires; a cancelled click undoes it
		private static void click(HTMLWindow win, HTMLElement el, int x, int y)
		{
			win.fire(mouse("mousedown", el, x, y));
			el.focus();
			win.fire(mouse("mouseup", el, x, y));
			IHTMLInputElement input = el as IHTMLInputElement;
			bool wasChecked = input != null && input.@checked;
			if (input != null && input.type == "checkbox")
				input.@checked = !wasChecked;
			else if (input != null && input.type == "radio")
				input.@checked = true;
			if (!win.fire(mouse("click", el, x, y)) && input != null)
				input.@checked = wasChecked;
		}

		// typing honours the control's maxlength and leaves the caret after the text
		private static void type(HTMLWindow win, HTMLElement el, String text)
		{
			el.focus();
			int max;
			if (Int32.TryParse(Convert.ToString(el.getAttribute("maxlength", 0)), out max) && text.Length > max)
				text = text.Substring(0, max);
			el.setAttribute("value", text, 0);
			IHTMLTxtRange caret = el is IHTMLInputElement ? ((IHTMLInputElement)el).createTextRange() : el is IHTMLTextAreaElement ? ((IHTMLTextAreaElement)el).createTextRange() : null;
			if (caret != null)
			{
				caret.collapse(false);
				caret.select();
			}
			win.fire(new HTMLEventObj("change", el));
		}

		// key down (then, unless cancelled, tab moves the focus and F1 asks for help) and key up
		private static void key(HTMLWindow win, String spec, HTMLElement el)
		{
			String[] parts = spec.ToLowerInvariant().Split('+');
			String name = parts[parts.Length - 1];
			int code = KEY_CODES.ContainsKey(name) ? KEY_CODES[name]
				: name.Length > 1 && name[0] == 'f' && Char.IsDigit(name[1]) ? 111 + Int32.Parse(name.Substring(1))
				: name.Length == 1 ? Char.ToUpperInvariant(name[0]) : Int32.Parse(name);
			bool alt = Array.IndexOf(parts, "alt") >= 0;
			bool ctrl = Array.IndexOf(parts, "ctrl") >= 0;
			bool shift = Array.IndexOf(parts, "shift") >= 0;
			HTMLEventObj down = keyEvent("keydown", el, code, alt, ctrl, shift);
			if (win.fire(down))
			{
				if (down.keyCode == 9)
					tab(win, el, shift);
				else if (down.keyCode == 112)
					win.fire(new HTMLEventObj("help", el));
			}
			win.fire(keyEvent("keyup", el, code, alt, ctrl, shift));
		}

		private static HTMLEventObj keyEvent(String type, HTMLElement el, int code, bool alt, bool ctrl, bool shift)
		{
			HTMLEventObj evt = new HTMLEventObj(type, el);
			evt.keyCode = code;
			evt.altKey = alt;
			evt.ctrlKey = ctrl;
			evt.shiftKey = shift;
			return evt;
		}

		// the next (with shift the previous) control that can take the focus, in the page's order
		private static void tab(HTMLWindow win, HTMLElement from, bool back)
		{
			IHTMLElementCollection all = win.document.all;
			int count = all.length;
			int start = 0;
			for (int i = 0; i < count; i++)
			{
				if (all.item(i, 0) == from)
					start = i;
			}
			for (int step = 1; step < count; step++)
			{
				HTMLElement el = (HTMLElement)all.item(((back ? start - step : start + step) % count + count) % count, 0);
				IHTMLInputElement input = el as IHTMLInputElement;
				bool focusable = input != null ? input.type != "hidden" : el is IHTMLSelectElement || el is IHTMLTextAreaElement || (el is IHTMLAnchorElement && ((IHTMLAnchorElement)el).href.Length > 0);
				if (focusable && !el.disabled && el.style.visibility != "hidden" && el.style.display != "none")
				{
					el.focus();
					return;
				}
			}
		}

		private static String fetch(String url, String post)
		{
			WebRequest request = WebRequest.Create(url);
			if (post != null)
			{
				byte[] body = Encoding.UTF8.GetBytes(post);
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				return reader.ReadToEnd();
		}
	}
}
