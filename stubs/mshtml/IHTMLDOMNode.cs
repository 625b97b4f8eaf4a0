// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLDOMNode.
namespace mshtml
{
	public interface IHTMLDOMNode
	{
		void appendChild(IHTMLDOMNode newChild);
	}
}
