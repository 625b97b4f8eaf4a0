// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLTextRangeMetrics2.
namespace mshtml
{
	public interface IHTMLTextRangeMetrics2
	{
		IHTMLRect getBoundingClientRect();
	}
}
