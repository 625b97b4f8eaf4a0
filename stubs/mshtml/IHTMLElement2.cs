// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLElement2.
namespace mshtml
{
	public interface IHTMLElement2
	{
		IHTMLCurrentStyle currentStyle { get; }
		string dir { get; }
		string readyState { get; }
		int clientHeight { get; }
		int clientWidth { get; }
		void focus();
		void attachEvent(string eventName, object pdisp);
		void detachEvent(string eventName, object pdisp);
	}
}
