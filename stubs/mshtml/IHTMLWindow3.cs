// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLWindow3.
namespace mshtml
{
	public interface IHTMLWindow3
	{
		int screenLeft { get; }
		int screenTop { get; }
		IHTMLDataTransfer clipboardData { get; }
	}
}
