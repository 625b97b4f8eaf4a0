// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLOptionButtonElement.
namespace mshtml
{
	public interface IHTMLOptionButtonElement
	{
		bool @checked { get; set; }
	}
}
