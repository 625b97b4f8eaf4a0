// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLAnchorElement.
namespace mshtml
{
	public interface IHTMLAnchorElement
	{
		string href { get; }
	}
}
