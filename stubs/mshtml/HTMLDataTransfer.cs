// Stands in for the browser's window.clipboardData: the page model's clipboard, one text a format.
using System;
using System.Collections.Generic;

namespace mshtml
{
	public class HTMLDataTransfer : IHTMLDataTransfer
	{
		private readonly Dictionary<String, Object> data = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);

		public Object getData(String format)
		{
			Object value;
			return data.TryGetValue(format, out value) ? value : null;
		}

		public bool setData(String format, ref Object data)
		{
			this.data[format] = data;
			return true;
		}
	}
}
