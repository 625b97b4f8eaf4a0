// Stands in for the browser's script engine, for the few forms that the page's scripts and the
// client send: "var name = value", "path.name = value" and "name = value" (a window's variable or an
// element's attribute), and calls "path.method(args)" of a method of the window, document or
// element, or else of the page's client object (as the page's own functions hand such calls on), and
// "id.method(args)" of the client object of the page's OBJECT element of that id.
// Values are strings, numbers, true, false, null, and paths such as self, mainWnd, document.all["id"]
// or an element's id. Any other statement is kept as text and told to the user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace mshtml
{
	internal class ScriptEngine
	{
		private readonly HTMLWindow win;

		internal ScriptEngine(HTMLWindow win)
		{
			this.win = win;
		}

		// runs the statements and gives the value of the last one
		internal Object run(String code)
		{
			Object last = null;
			// Statements end only at top-level semicolons and closing braces, not at line breaks
			// as JavaScript's automatic semicolon insertion allows.
			foreach (String part in split(code ?? "", ';'))
			{
				String statement = part.Trim();
				if (statement.Length > 0 && !runStatement(statement, out last))
					win.tell("script kept: " + statement);
			}
			return last;
		}

		private bool runStatement(String s, out Object value)
		{
			value = null;
			if (s.StartsWith("var "))
			{
				s = s.Substring(4).Trim();
				if (isName(s))
				{
					if (!win.vars.ContainsKey(s))
						win.vars[s] = null;
					return true;
				}
			}
			int eq = assignAt(s);
			if (eq < 0)
				return eval(s, out value);
			String left = s.Substring(0, eq).Trim();
			if (!eval(s.Substring(eq + 1), out value))
				return false;
			int dot = lastDot(left);
			Object target = win;
			if (dot >= 0 && !eval(left.Substring(0, dot), out target))
				return false;
			String name = left.Substring(dot + 1);
			if (!isName(name))
				return false;
			if (target is HTMLWindow)
				((HTMLWindow)target).vars[name] = value;
			else if (target is HTMLElement)
				((HTMLElement)target).setAttribute(name, value, 0);
			else
				return false;
			return true;
		}

		private bool eval(String e, out Object value)
		{
			e = e.Trim();
			value = null;
			int n;
			double d;
			if (e.Length == 0)
				return false;
			if ((e[0] == '"' || e[0] == '\'') && endOfString(e, 0) == e.Length - 1)
				value = unescape(e.Substring(1, e.Length - 2));
			else if (Int32.TryParse(e, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
				value = n;
			else if (Double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				value = d;
			else if (e == "true" || e == "false")
				value = e == "true";
			else if (e == "null" || e == "undefined")
				value = null;
			else if (e.EndsWith(")"))
			{
				int open = callOpen(e);
				return open > 0 && call(e.Substring(0, open).Trim(), e.Substring(open + 1, e.Length - open - 2), out value);
			}
			else
				return path(e, out value);
			return true;
		}

		private bool call(String callee, String argText, out Object value)
		{
			value = null;
			List<Object> args = new List<Object>();
			if (argText.Trim().Length > 0)
			{
				foreach (String arg in split(argText, ','))
				{
					Object v;
					if (!eval(arg, out v))
						return false;
					args.Add(v);
				}
			}
			int dot = lastDot(callee);
			Object target = win;
			if (dot >= 0 && !eval(callee.Substring(0, dot), out target))
				return false;
			String name = callee.Substring(dot + 1);
			if (invoke(target, name, args, out value))
				return true;
			HTMLElement targetEl = target as HTMLElement;
			Object obj = targetEl != null && targetEl.tagName == "OBJECT" ? targetEl.getAttribute("object", 0) : null;
			if (obj != null && !(obj is DBNull) && !(obj is String))
				return invoke(obj, name, args, out value);
			HTMLWindow targetWin = target as HTMLWindow;
			if (targetWin != null)
			{
				foreach (HTMLElement el in targetWin.doc.elements())
				{
					Object client = el.tagName == "OBJECT" ? el.getAttribute("object", 0) : null;
					if (client != null && !(client is DBNull) && !(client is String) && invoke(client, name, args, out value))
						return true;
				}
			}
			return false;
		}

		private static bool invoke(Object target, String name, List<Object> args, out Object value)
		{
			value = null;
			if (target == null)
				return false;
			foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != name || parameters.Length < args.Count)
					continue;
				Object[] values = new Object[parameters.Length];
				bool fits = true;
				for (int i = 0; i < parameters.Length && fits; i++)
				{
					Type type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
					if (i >= args.Count || args[i] == null)
						values[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
					else if (type.IsInstanceOfType(args[i]))
						values[i] = args[i];
					else if (args[i] is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
						values[i] = Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
					else
						fits = false;
				}
				if (!fits)
					continue;
				value = method.Invoke(target, values);
				return true;
			}
			return false;
		}

		// a path of names and [index]es from a global name: window, a variable, a window property or an element's id
		private bool path(String e, out Object value)
		{
			value = null;
			int i = 0;
			bool first = true;
			while (i < e.Length)
			{
				if (e[i] == '[' && !first)
				{
					int end = closeAt(e, i);
					Object key;
					if (end < 0 || !eval(e.Substring(i + 1, end - i - 1), out key) || !member(value, key, out value))
						return false;
					i = end + 1;
					continue;
				}
				if (!first)
				{
					if (e[i] != '.')
						return false;
					i++;
				}
				int start = i;
				while (i < e.Length && (Char.IsLetterOrDigit(e[i]) || e[i] == '_' || e[i] == '$'))
					i++;
				String name = e.Substring(start, i - start);
				if (name.Length == 0 || !(first ? global(name, out value) : member(value, name, out value)))
					return false;
				first = false;
			}
			return true;
		}

		private bool global(String name, out Object value)
		{
			if (name == "window")
			{
				value = win;
				return true;
			}
			if (member(win, name, out value))
				return true;
			value = win.doc.all.item(name, 0);
			return value != null;
		}

		private static bool member(Object obj, Object key, out Object value)
		{
			value = null;
			HTMLWindow w = obj as HTMLWindow;
			String name = key as String;
			if (obj is IHTMLElementCollection)
				value = ((IHTMLElementCollection)obj).item(key, 0);
			else if (w != null && name != null && w.vars.ContainsKey(name))
				value = w.vars[name];
			else if (w != null && key is int)
				value = w.frames.item(ref key);
			else if (obj != null && name != null && obj.GetType().GetProperty(name) != null)
			{
				try
				{
					value = obj.GetType().GetProperty(name).GetValue(obj, null);
				}
				catch (TargetInvocationException)
				{
					return false;
				}
				return true;
			}
			else if (obj is HTMLElement && name != null)
			{
				value = ((HTMLElement)obj).getAttribute(name, 0);
				value = value is DBNull ? null : value;
				return true;
			}
			// A null found in a collection or in a window variable counts as not found, so a
			// variable declared without a value fails when read, unlike JavaScript.
			return value != null;
		}

		private static bool isName(String s)
		{
			if (s.Length == 0 || Char.IsDigit(s[0]))
				return false;
			foreach (char c in s)
			{
				if (!Char.IsLetterOrDigit(c) && c != '_' && c != '$')
					return false;
			}
			return true;
		}

		// splits at each sep outside strings and brackets; with ';', a block's closing brace ends a statement too
		private static List<String> split(String code, char sep)
		{
			List<String> parts = new List<String>();
			int depth = 0;
			int start = 0;
			for (int i = 0; i < code.Length; i++)
			{
				char c = code[i];
				if (c == '"' || c == '\'')
					i = endOfString(code, i);
				else if (c == '(' || c == '[' || c == '{')
					depth++;
				else if (c == ')' || c == ']' || c == '}')
				{
					depth--;
					if (c == '}' && depth == 0 && sep == ';')
					{
						parts.Add(code.Substring(start, i + 1 - start));
						start = i + 1;
					}
				}
				else if (c == sep && depth == 0)
				{
					parts.Add(code.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(code.Substring(start));
			return parts;
		}

		private static int endOfString(String code, int i)
		{
			char quote = code[i];
			for (i++; i < code.Length && code[i] != quote; i++)
			{
				if (code[i] == '\\')
					i++;
			}
			return i;
		}

		// the first (or the last) position outside strings and brackets where at holds
		private static int topLevel(String s, Func<int, bool> at, bool last)
		{
			int depth = 0;
			int found = -1;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '"' || c == '\'')
					i = endOfString(s, i);
				else
				{
					if (depth == 0 && at(i))
					{
						found = i;
						if (!last)
							return i;
					}
					if (c == '(' || c == '[' || c == '{')
						depth++;
					else if (c == ')' || c == ']' || c == '}')
						depth--;
				}
			}
			return found;
		}

		private static int assignAt(String s)
		{
			// A compound operator such as += leaves "x +" on the left, which isName rejects, so
			// such a statement is kept, not run.
			return topLevel(s, i => s[i] == '=' && (i + 1 >= s.Length || s[i + 1] != '=') && (i == 0 || "=!<>".IndexOf(s[i - 1]) < 0), false);
		}

		private static int lastDot(String s)
		{
			return topLevel(s, i => s[i] == '.', true);
		}

		// the '(' that opens the arguments of the call the expression ends with
		private static int callOpen(String s)
		{
			return topLevel(s, i => s[i] == '(', true);
		}

		private static int closeAt(String s, int open)
		{
			int depth = 0;
			for (int i = open; i < s.Length; i++)
			{
				if (s[i] == '"' || s[i] == '\'')
					i = endOfString(s, i);
				else if (s[i] == '[')
					depth++;
				else if (s[i] == ']' && --depth == 0)
					return i;
			}
			return -1;
		}

		private static String unescape(String s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 't': sb.Append('\t'); break;
					case 'r': sb.Append('\r'); break;
					case 'u':
						sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16));
						i += 4;
						break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}
	}
}
