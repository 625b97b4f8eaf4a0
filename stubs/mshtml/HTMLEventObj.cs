// Stands in for the browser's event object: what happened (type), on which element, with which
// key, modifier keys, mouse button and coordinates; the page may add its own attributes ("mySrc").
using System;
using System.Collections.Generic;

namespace mshtml
{
	public class HTMLEventObj : IHTMLEventObj, IHTMLEventObj2, IHTMLEventObj4
	{
		private readonly Dictionary<String, Object> attrs = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);

		public HTMLEventObj(String type, IHTMLElement srcElement)
		{
			this.type = type;
			this.srcElement = srcElement;
		}

		public IHTMLElement srcElement { get; private set; }
		public String type { get; private set; }
		public int keyCode { get; set; }
		public int button { get; set; }
		public bool altKey { get; set; }
		public bool ctrlKey { get; set; }
		public bool shiftKey { get; set; }
		public int clientX { get; set; }
		public int clientY { get; set; }
		public int offsetX { get; set; }
		public int offsetY { get; set; }
		public int wheelDelta { get; set; }
		public bool cancelBubble { get; set; }
		public Object returnValue { get; set; }

		public Object getAttribute(String strAttributeName, int lFlags)
		{
			Object value;
			return attrs.TryGetValue(strAttributeName, out value) ? value : DBNull.Value;
		}

		public void setAttribute(String strAttributeName, Object AttributeValue)
		{
			attrs[strAttributeName] = AttributeValue;
		}
	}
}
