// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLTable.
namespace mshtml
{
	public interface IHTMLTable
	{
	}
}
