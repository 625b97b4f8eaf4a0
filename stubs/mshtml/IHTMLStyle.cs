// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLStyle.
namespace mshtml
{
	public interface IHTMLStyle
	{
		/// <summary>
		/// Interop display, border and padding members are settable; here read-only.
		/// </summary>
		string borderLeftStyle { get; }
		object borderLeftWidth { get; }
		object paddingLeft { get; }
		object paddingRight { get; }
		object paddingTop { get; }
		object paddingBottom { get; }
		string left { get; set; }
		string top { get; set; }
		string width { get; set; }
		string height { get; set; }
		string position { get; }
		string visibility { get; set; }
		string display { get; }
		string color { get; set; }
		string backgroundColor { get; set; }
		string cursor { get; set; }
		string cssText { get; set; }
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
	}
}
