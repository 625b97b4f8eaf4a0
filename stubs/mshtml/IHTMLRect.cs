// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLRect.
namespace mshtml
{
	public interface IHTMLRect
	{
		int left { get; }
		int top { get; }
	}
}
