// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLFormElement.
namespace mshtml
{
	public interface IHTMLFormElement
	{
		void submit();
	}
}
