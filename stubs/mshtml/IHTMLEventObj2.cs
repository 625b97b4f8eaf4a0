// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLEventObj2.
namespace mshtml
{
	public interface IHTMLEventObj2
	{
		object getAttribute(string strAttributeName, int lFlags);
	}
}
