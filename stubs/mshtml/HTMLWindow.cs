// Stands in for the browser's window: its document, frames, opener and name, the status line,
// alert, confirm, help, open and close, timers, and the page's script variables, which the page
// declares in its scripts ("var MG_LOG_LEVEL = "QC";") and the client reads and sets by name. The
// windows of one browser share its list of windows, timers, cookies, clipboard, the user's answers
// to confirmations, the messages shown to the user, and the queue of events waiting to fire.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace mshtml
{
	public class HTMLWindow : IHTMLWindow2, IHTMLWindow3, IHTMLWindow4, IHTMLOptionElementFactory
	{
		private static readonly String[] BUBBLING = { "click", "dblclick", "mousedown", "mouseup", "mouseover", "mouseout", "mousemove", "mousewheel", "keydown", "keyup", "keypress", "help" };
		private static int lastTimerId;

		internal readonly Dictionary<String, Object> vars = new Dictionary<String, Object>();
		internal readonly Dictionary<String, List<Object>> handlers = new Dictionary<String, List<Object>>(StringComparer.OrdinalIgnoreCase);
		internal HTMLDocument doc;
		internal int width = 800;
		internal int height = 600;
		private readonly HTMLWindow home;
		private readonly HTMLWindow openerWin;
		private readonly HTMLWindow parentWin;
		private readonly HTMLIFrameElement frameEl;
		private readonly String winName;
		private readonly ScriptEngine engine;
		private int x;
		private int y;
		private String statusText = "";
		private bool isClosed;
		private HTMLEventObj currentEvent;

		// kept by the browser's first window (home) for all its windows
		private Func<String, String, String> fetchPage;
		private List<HTMLWindow> windows;
		private List<Timer> timers;
		private Queue<bool> answers;
		private List<String> messages;
		private Dictionary<String, String> cookieJar;
		private HTMLDataTransfer clipboard;
		private Queue<HTMLEventObj> pending;
		private int depth;
		private bool flushing;

		// a browser's first window; fetch(url, body) gives the page at url (a POST of body when body is not null)
		public HTMLWindow(Func<String, String, String> fetch)
		{
			home = this;
			winName = "";
			engine = new ScriptEngine(this);
			fetchPage = fetch;
			windows = new List<HTMLWindow> { this };
			timers = new List<Timer>();
			answers = new Queue<bool>();
			messages = new List<String>();
			cookieJar = new Dictionary<String, String>();
			clipboard = new HTMLDataTransfer();
			pending = new Queue<HTMLEventObj>();
		}

		// the window of a frame of "from" when frame is given, else a window that "from" opens
		internal HTMLWindow(HTMLWindow from, HTMLIFrameElement frame, String name)
		{
			home = from.home;
			winName = name ?? "";
			engine = new ScriptEngine(this);
			frameEl = frame;
			if (frame != null)
				parentWin = from;
			else
				openerWin = from;
			home.windows.Add(this);
		}

		private class Timer
		{
			internal int id;
			internal HTMLWindow win;
			internal String script;
			internal int interval;
			internal DateTime due;
		}

		//=======================================================================
		// what the browser asks of the model
		//=======================================================================
		// loads the page at url (relative to the window's page, or its parent's or opener's) into the window
		public void navigate(String url, String post)
		{
			Uri baseUri;
			HTMLWindow from = doc != null ? this : parentWin ?? openerWin;
			if (from != null && !url.StartsWith("about:") && Uri.TryCreate(from.doc.url, UriKind.Absolute, out baseUri))
				url = new Uri(baseUri, url).ToString();
			String html = url == "about:blank" ? "" : url.StartsWith("about:") ? url.Substring(6) : home.fetchPage(url, post);
			new HTMLDocument(this, url, html);
		}

		internal void setDocument(HTMLDocument newDoc)
		{
			doc = newDoc;
			// the page left takes its variables and its window's handlers with it
			vars.Clear();
			handlers.Clear();
			home.timers.RemoveAll(t => t.win == this);
			foreach (HTMLElement script in newDoc.elements().FindAll(el => el.tagName == "SCRIPT" && el.getAttribute("src", 0) is DBNull))
				engine.run(script.innerText);
		}

		public void attachEvent(String eventName, Object pdisp)
		{
			attach(handlers, eventName, pdisp);
		}

		// the handler lists of the window, the document and the elements
		internal static void attach(Dictionary<String, List<Object>> handlers, String eventName, Object pdisp)
		{
			if (!handlers.ContainsKey(eventName))
				handlers[eventName] = new List<Object>();
			handlers[eventName].Add(pdisp);
		}

		// fires the event at its element (the window when it has none) and on up through its parents to
		// the document when the event bubbles; each handler gets the event at its default member
		// (DispId 0). Events waiting to fire (focus and blur) follow once no event is firing.
		public bool fire(HTMLEventObj evt)
		{
			HTMLElement el = (HTMLElement)evt.srcElement;
			// a browser fires nothing at the elements of a page that its window has left
			if (el != null && el.doc != el.doc.win.doc)
				return true;
			HTMLWindow win = el == null ? this : el.doc.win;
			bool bubbles = Array.IndexOf(BUBBLING, evt.type) >= 0;
			HTMLEventObj previous = win.currentEvent;
			win.currentEvent = evt;
			home.depth++;
			try
			{
				if (el == null)
					call(win.handlers, evt);
				for (; el != null && !evt.cancelBubble; el = bubbles ? el.parent : null)
					call(el.handlers, evt);
				if (evt.srcElement != null && bubbles && !evt.cancelBubble)
					call(win.doc.handlers, evt);
			}
			finally
			{
				win.currentEvent = previous;
				home.depth--;
			}
			if (home.depth == 0)
				flush();
			return !false.Equals(evt.returnValue);
		}

		private static void call(Dictionary<String, List<Object>> handlers, HTMLEventObj evt)
		{
			List<Object> list;
			if (!handlers.TryGetValue("on" + evt.type, out list))
				return;
			foreach (Object handler in list.ToArray())
			{
				foreach (MethodInfo method in handler.GetType().GetMethods())
				{
					DispIdAttribute dispId = (DispIdAttribute)Attribute.GetCustomAttribute(method, typeof(DispIdAttribute));
					if (dispId != null && dispId.Value == 0)
					{
						method.Invoke(handler, new Object[] { evt });
						break;
					}
				}
			}
		}

		internal void post(HTMLEventObj evt)
		{
			home.pending.Enqueue(evt);
			if (home.depth == 0)
				flush();
		}

		private void flush()
		{
			if (home.flushing)
				return;
			home.flushing = true;
			try
			{
				while (home.pending.Count > 0)
					fire(home.pending.Dequeue());
			}
			finally
			{
				home.flushing = false;
			}
		}

		// lets the time pass, running each timer when it is due
		public void passTime(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			for (;;)
			{
				Timer next = null;
				foreach (Timer t in home.timers)
				{
					if (t.due <= end && (next == null || t.due < next.due))
						next = t;
				}
				if (next == null)
					break;
				TimeSpan wait = next.due - DateTime.Now;
				if (wait > TimeSpan.Zero)
					Thread.Sleep(wait);
				if (next.interval > 0)
					next.due = DateTime.Now.AddMilliseconds(next.interval);
				else
					home.timers.Remove(next);
				next.win.execScript(next.script, "JScript");
				flush();
			}
			TimeSpan rest = end - DateTime.Now;
			if (rest > TimeSpan.Zero)
				Thread.Sleep(rest);
		}

		// the user's answer to the next confirmation
		public void answer(bool ok)
		{
			home.answers.Enqueue(ok);
		}

		// what was shown to the user since the last call: alerts, confirmations, help, scripts kept as text
		public List<String> takeMessages()
		{
			List<String> list = new List<String>(home.messages);
			home.messages.Clear();
			return list;
		}

		internal void tell(String message)
		{
			home.messages.Add(message);
		}

		// the open window the user sees in front: the last one focused or opened
		public HTMLWindow frontWindow()
		{
			return home.windows.FindLast(w => w.frameEl == null && !w.isClosed);
		}

		internal String cookies()
		{
			List<String> list = new List<String>();
			foreach (KeyValuePair<String, String> c in home.cookieJar)
				list.Add(c.Key + "=" + c.Value);
			return String.Join("; ", list.ToArray());
		}

		internal void setCookie(String nameValue)
		{
			int eq = nameValue.IndexOf('=');
			if (eq > 0)
				home.cookieJar[nameValue.Substring(0, eq).Trim()] = nameValue.Substring(eq + 1).Trim();
		}

		private Object getVar(String name)
		{
			if (!vars.ContainsKey(name))
				throw new MissingMemberException("'" + name + "' is undefined");
			return vars[name];
		}

		//=======================================================================
		// the page's script variables and functions
		//=======================================================================
		public Object MG_LOG_LEVEL
		{
			get { return getVar("MG_LOG_LEVEL"); }
			set { vars["MG_LOG_LEVEL"] = value; }
		}

		public Object MG_SERVER_ACCESS
		{
			get { return getVar("MG_SERVER_ACCESS"); }
			set { vars["MG_SERVER_ACCESS"] = value; }
		}

		public Object MG_SPAWN_NEW_WIN
		{
			get { return getVar("MG_SPAWN_NEW_WIN"); }
			set { vars["MG_SPAWN_NEW_WIN"] = value; }
		}

		public Object MG_LANG_VAR_
		{
			get { return getVar("MG_LANG_VAR_"); }
			set { vars["MG_LANG_VAR_"] = value; }
		}

		public Object displayMagicHelp
		{
			get { return getVar("displayMagicHelp"); }
			set { vars["displayMagicHelp"] = value; }
		}

		public Object numberWnd
		{
			get { return getVar("numberWnd"); }
			set { vars["numberWnd"] = value; }
		}

		public Object number
		{
			get { return getVar("number"); }
			set { vars["number"] = value; }
		}

		public Object tsk
		{
			get { return getVar("tsk"); }
			set { vars["tsk"] = value; }
		}

		public Object mainWnd
		{
			get { return getVar("mainWnd"); }
			set { vars["mainWnd"] = value; }
		}

		public Object newWinRef
		{
			get { return getVar("newWinRef"); }
			set { vars["newWinRef"] = value; }
		}

		public Object tmpWinRef
		{
			get { return getVar("tmpWinRef"); }
			set { vars["tmpWinRef"] = value; }
		}

		public Object ownerIsModal
		{
			get { return getVar("ownerIsModal"); }
			set { vars["ownerIsModal"] = value; }
		}

		// runs the script and gives the value of its last statement
		public Object callJs(String code)
		{
			return engine.run(code);
		}

		// the page's script function newWin(name, features): opens the window and keeps it in newWinRef
		public Object newWin(String name, String features)
		{
			IHTMLWindow2 w = open("", name, features, false);
			newWinRef = w;
			return w;
		}

		public void changeSubtreeVisibility(Object element, Object visible)
		{
			List<HTMLElement> list = new List<HTMLElement>();
			((HTMLElement)element).collect(list);
			foreach (HTMLElement el in list)
				el.style.visibility = HTMLElement.isTrue(visible) ? "visible" : "hidden";
		}

		//=======================================================================
		// the window's interfaces
		//=======================================================================
		public IHTMLDocument2 document
		{
			get { return doc; }
		}

		public IHTMLEventObj @event
		{
			get { return currentEvent; }
		}

		public IHTMLFramesCollection2 frames
		{
			get { return doc.frames; }
		}

		public IHTMLLocation location
		{
			get { return new HTMLLocation(this); }
		}

		public IHTMLScreen screen
		{
			get { return new HTMLScreen(); }
		}

		public IHTMLOptionElementFactory Option
		{
			get { return this; }
		}

		public IHTMLWindow2 self
		{
			get { return this; }
		}

		public IHTMLWindow2 top
		{
			get { return parentWin == null ? this : parentWin.top; }
		}

		public IHTMLWindow2 parent
		{
			get { return parentWin ?? this; }
		}

		public Object opener
		{
			get { return openerWin; }
		}

		public String name
		{
			get { return winName; }
		}

		public String status
		{
			get { return statusText; }
			set { statusText = value; }
		}

		public bool closed
		{
			get { return isClosed; }
		}

		public int screenLeft
		{
			get { return x; }
		}

		public int screenTop
		{
			get { return y; }
		}

		public IHTMLDataTransfer clipboardData
		{
			get { return home.clipboard; }
		}

		public Object frameElement
		{
			get { return frameEl; }
		}

		public void alert(String message)
		{
			tell("alert: " + message);
		}

		// answers as the user said with "confirm yes|no" before; with no answer given, OK (the dialog's default button)
		public bool confirm(String message)
		{
			bool ok = home.answers.Count == 0 || home.answers.Dequeue();
			tell("confirm: " + message + " -> " + (ok ? "OK" : "Cancel"));
			return ok;
		}

		public void showHelp(String helpURL, String helpArg, String features)
		{
			tell("help: " + helpURL);
		}

		public void focus()
		{
			home.windows.Remove(this);
			home.windows.Add(this);
		}

		public void blur()
		{
			home.windows.Remove(this);
			home.windows.Insert(0, this);
		}

		public void close()
		{
			isClosed = true;
			home.windows.Remove(this);
			home.timers.RemoveAll(t => t.win == this);
		}

		public void moveTo(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public void moveBy(int x, int y)
		{
			moveTo(this.x + x, this.y + y);
		}

		public void resizeTo(int x, int y)
		{
			width = x;
			height = y;
		}

		public void resizeBy(int x, int y)
		{
			resizeTo(width + x, height + y);
		}

		// a window of that name is reused; features give the new window's left, top, width and height
		public IHTMLWindow2 open(String url, String name, String features, bool replace)
		{
			HTMLWindow win = String.IsNullOrEmpty(name) || name == "_blank" ? null : home.windows.Find(w => w.winName == name);
			if (win == null)
			{
				win = new HTMLWindow(this, null, name);
				foreach (String feature in (features ?? "").Split(','))
				{
					String[] pair = feature.Split('=');
					int value;
					if (pair.Length != 2 || !Int32.TryParse(pair[1].Trim(), out value))
						continue;
					switch (pair[0].Trim())
					{
						case "left": win.x = value; break;
						case "top": win.y = value; break;
						case "width": win.width = value; break;
						case "height": win.height = value; break;
					}
				}
				win.navigate(String.IsNullOrEmpty(url) ? "about:blank" : url, null);
			}
			else if (!String.IsNullOrEmpty(url))
				win.navigate(url, null);
			return win;
		}

		public void execScript(String code, String language)
		{
			engine.run(code);
		}

		public int setTimeout(String expression, int msec, ref Object language)
		{
			return addTimer(expression, msec, 0);
		}

		public int setInterval(String expression, int msec, ref Object language)
		{
			return addTimer(expression, msec, Math.Max(msec, 1));
		}

		private int addTimer(String expression, int msec, int interval)
		{
			Timer t = new Timer { id = Interlocked.Increment(ref lastTimerId), win = this, script = expression, interval = interval, due = DateTime.Now.AddMilliseconds(msec) };
			home.timers.Add(t);
			return t.id;
		}

		public void clearInterval(int timerID)
		{
			home.timers.RemoveAll(t => t.id == timerID);
		}

		public IHTMLOptionElement create(String text, String value, bool defaultselected, bool selected)
		{
			HTMLOptionElement option = new HTMLOptionElement(doc);
			option.children.Add(text);
			option.setAttribute("value", value, 0);
			option.selected = selected;
			return option;
		}
	}
}
