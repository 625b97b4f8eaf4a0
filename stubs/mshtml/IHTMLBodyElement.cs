// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLBodyElement.
namespace mshtml
{
	public interface IHTMLBodyElement
	{
		string background { get; set; }
		string bgColor { get; set; }
	}
}
