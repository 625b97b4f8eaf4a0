// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLDocument3.
namespace mshtml
{
	public interface IHTMLDocument3
	{
		void attachEvent(string eventName, object pdisp);
	}
}
