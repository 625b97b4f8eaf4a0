// Stands in for the browser's page model: a table element.
namespace mshtml
{
	public class HTMLTableElement : HTMLElement, IHTMLTable
	{
		internal HTMLTableElement(HTMLDocument doc) : base(doc, "TABLE")
		{
		}
	}
}
