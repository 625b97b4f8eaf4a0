// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLLocation.
namespace mshtml
{
	public interface IHTMLLocation
	{
		void replace(string bstr);
	}
}
