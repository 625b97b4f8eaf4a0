// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLEventObj4.
namespace mshtml
{
	public interface IHTMLEventObj4
	{
		int wheelDelta { get; }
	}
}
