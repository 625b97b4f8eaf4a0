// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLImgElement.
namespace mshtml
{
	public interface IHTMLImgElement
	{
		string src { get; set; }
	}
}
