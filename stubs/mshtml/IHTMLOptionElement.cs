// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLOptionElement.
namespace mshtml
{
	public interface IHTMLOptionElement
	{
		bool selected { get; }
		string value { get; }
	}
}
