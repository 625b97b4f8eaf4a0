// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface FramesCollection.
namespace mshtml
{
	public interface FramesCollection : IHTMLFramesCollection2
	{
	}
}
