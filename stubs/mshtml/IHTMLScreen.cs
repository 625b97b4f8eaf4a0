// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLScreen.
namespace mshtml
{
	public interface IHTMLScreen
	{
		int availWidth { get; }
		int availHeight { get; }
	}
}
