// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLTextAreaElement.
namespace mshtml
{
	public interface IHTMLTextAreaElement
	{
		string value { get; }
		IHTMLTxtRange createTextRange();
	}
}
