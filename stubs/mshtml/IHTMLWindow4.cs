// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLWindow4.
namespace mshtml
{
	public interface IHTMLWindow4
	{
		object frameElement { get; }
	}
}
