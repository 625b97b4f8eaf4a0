// Stands in for the browser's style objects: an element's inline style (style) and its computed
// style (currentStyle), two views on the same properties; the computed view answers CSS's initial
// value for a property the element does not set.
using System;
using System.Collections.Generic;
using System.Text;

namespace mshtml
{
	public class HTMLStyle : IHTMLStyle, IHTMLStyle2, IHTMLCurrentStyle
	{
		private readonly Dictionary<String, String> props;
		private readonly bool computed;

		internal HTMLStyle(Dictionary<String, String> props, bool computed)
		{
			this.props = props;
			this.computed = computed;
		}

		/// <summary>
		/// The computed view is built only from the element's own inline properties, so stylesheet
		/// rules and inherited values, which the browser's currentStyle reflects, never show up
		/// here.
		/// </summary>
		private String get(String name, String initial)
		{
			String value;
			return props.TryGetValue(name, out value) ? value : (computed ? initial : "");
		}

		public String borderLeftStyle
		{
			get { return get("borderLeftStyle", "none"); }
		}

		public Object borderLeftWidth
		{
			get { return get("borderLeftWidth", "medium"); }
		}

		public Object paddingLeft
		{
			get { return get("paddingLeft", "0px"); }
		}

		public Object paddingRight
		{
			get { return get("paddingRight", "0px"); }
		}

		public Object paddingTop
		{
			get { return get("paddingTop", "0px"); }
		}

		public Object paddingBottom
		{
			get { return get("paddingBottom", "0px"); }
		}

		public String left
		{
			get { return get("left", "auto"); }
			set { props["left"] = value; }
		}

		public String top
		{
			get { return get("top", "auto"); }
			set { props["top"] = value; }
		}

		public String width
		{
			get { return get("width", "auto"); }
			set { props["width"] = value; }
		}

		public String height
		{
			get { return get("height", "auto"); }
			set { props["height"] = value; }
		}

		public String position
		{
			get { return get("position", "static"); }
			set { props["position"] = value; }
		}

		public String visibility
		{
			get { return get("visibility", "visible"); }
			set { props["visibility"] = value; }
		}

		public String display
		{
			// Computed display falls back to inline for every element, whereas the browser gives
			// each tag its own default, such as block for a div.
			get { return get("display", "inline"); }
		}

		public String direction
		{
			get { return get("direction", "ltr"); }
		}

		public String color
		{
			get { return get("color", ""); }
			set { props["color"] = value; }
		}

		public String backgroundColor
		{
			get { return get("backgroundColor", "transparent"); }
			set { props["backgroundColor"] = value; }
		}

		public String cursor
		{
			get { return get("cursor", "auto"); }
			set { props["cursor"] = value; }
		}

		// "name: value; ..." with the CSS names (background-color), as the style attribute writes them
		public String cssText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<String, String> prop in props)
				{
					if (sb.Length > 0)
						sb.Append("; ");
					foreach (char c in prop.Key)
						sb.Append(Char.IsUpper(c) ? "-" + Char.ToLowerInvariant(c) : c.ToString());
					sb.Append(": ").Append(prop.Value);
				}
				return sb.ToString();
			}
			set
			{
				props.Clear();
				foreach (String decl in (value ?? "").Split(';'))
				{
					int colon = decl.IndexOf(':');
					if (colon < 0)
						continue;
					String[] words = decl.Substring(0, colon).Trim().Split('-');
					String name = words[0];
					for (int i = 1; i < words.Length; i++)
						name += words[i].Length > 0 ? Char.ToUpperInvariant(words[i][0]) + words[i].Substring(1) : "";
					props[name] = decl.Substring(colon + 1).Trim();
				}
			}
		}

		// pixelLeft, pixelTop, pixelWidth and pixelHeight take a number of pixels
		public void setAttribute(String strAttributeName, Object AttributeValue, int lFlags)
		{
			if (strAttributeName.StartsWith("pixel"))
				props[Char.ToLowerInvariant(strAttributeName[5]) + strAttributeName.Substring(6)] = AttributeValue + "px";
			else
				props[strAttributeName] = Convert.ToString(AttributeValue);
		}
	}
}
