// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLTableRow.
namespace mshtml
{
	public interface IHTMLTableRow
	{
	}
}
