// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLFramesCollection2.
namespace mshtml
{
	public interface IHTMLFramesCollection2
	{
		int length { get; }
		object item(ref object pvarIndex);
	}
}
