// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLOptionElementFactory.
namespace mshtml
{
	public interface IHTMLOptionElementFactory
	{
		IHTMLOptionElement create(string text, string value, bool defaultselected, bool selected);
	}
}
