// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLElement3.
namespace mshtml
{
	public interface IHTMLElement3
	{
		bool disabled { get; set; }
	}
}
