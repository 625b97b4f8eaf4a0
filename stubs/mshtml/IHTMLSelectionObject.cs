// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLSelectionObject.
namespace mshtml
{
	public interface IHTMLSelectionObject
	{
		object createRange();
	}
}
