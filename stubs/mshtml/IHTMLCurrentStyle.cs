// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLCurrentStyle.
namespace mshtml
{
	public interface IHTMLCurrentStyle
	{
		string borderLeftStyle { get; }
		object borderLeftWidth { get; }
		object paddingLeft { get; }
		object paddingRight { get; }
		object paddingTop { get; }
		object paddingBottom { get; }
	}
}
