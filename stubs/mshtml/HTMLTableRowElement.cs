// Stands in for the browser's page model: a tr (table row) element.
namespace mshtml
{
	public class HTMLTableRowElement : HTMLElement, IHTMLTableRow
	{
		internal HTMLTableRowElement(HTMLDocument doc) : base(doc, "TR")
		{
		}
	}
}
