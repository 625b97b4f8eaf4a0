// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLElementCollection.
namespace mshtml
{
	public interface IHTMLElementCollection
	{
		int length { get; }
		object item(object name, object index);
		object tags(object tagName);
	}
}
