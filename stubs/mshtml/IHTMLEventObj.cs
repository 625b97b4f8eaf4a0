// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLEventObj.
namespace mshtml
{
	public interface IHTMLEventObj
	{
		IHTMLElement srcElement { get; }
		string type { get; }
		int keyCode { get; set; }
		int button { get; }
		bool altKey { get; }
		bool ctrlKey { get; }
		bool shiftKey { get; }
		int clientX { get; }
		int clientY { get; }
		int offsetX { get; }
		int offsetY { get; }
		bool cancelBubble { get; set; }
		object returnValue { get; set; }
	}
}
