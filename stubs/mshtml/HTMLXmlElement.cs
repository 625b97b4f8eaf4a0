// Stands in for the browser's page model: an XML data island (<xml id="...">); its content is kept
// as written, and getAttribute gives it as "xml" and as a loaded "documentElement".
using System;
using System.Xml;

namespace mshtml
{
	public class HTMLXmlElement : HTMLElement
	{
		internal HTMLXmlElement(HTMLDocument doc) : base(doc, "XML")
		{
		}

		public override String innerHTML
		{
			get { return base.innerHTML; }
			set
			{
				children.Clear();
				children.Add(value ?? "");
			}
		}

		public override Object getAttribute(String strAttributeName, int lFlags)
		{
			switch (strAttributeName.ToLowerInvariant())
			{
				case "xml":
					return innerHTML;
				case "documentelement":
					XmlDocument data = new XmlDocument();
					try
					{
						data.LoadXml(innerHTML);
					}
					catch (XmlException)
					{
						return null;
					}
					return data.DocumentElement;
			}
			return base.getAttribute(strAttributeName, lFlags);
		}
	}
}
