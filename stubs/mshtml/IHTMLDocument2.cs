// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLDocument2.
namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLWindow2 parentWindow { get; }
		IHTMLElementCollection all { get; }
		IHTMLElementCollection forms { get; }
		IHTMLElementCollection scripts { get; }
		FramesCollection frames { get; }
		IHTMLElement body { get; }
		IHTMLElement activeElement { get; }
		IHTMLSelectionObject selection { get; }
		string title { get; set; }
		string cookie { get; set; }
		string readyState { get; }
		string charset { get; }
		string url { get; }
		IHTMLElement createElement(string eTag);
		/// <summary>
		/// The interop write takes a params object array, not one string.
		/// </summary>
		void write(string text);
	}
}
