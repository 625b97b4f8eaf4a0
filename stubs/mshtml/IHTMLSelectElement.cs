// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLSelectElement.
namespace mshtml
{
	public interface IHTMLSelectElement
	{
		string type { get; }
		string value { get; set; }
		bool disabled { get; set; }
		int size { get; set; }
		int length { get; set; }
		object item(object name, object index);
		void add(IHTMLElement element, object before);
	}
}
