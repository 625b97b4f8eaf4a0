// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLWindow2.
namespace mshtml
{
	public interface IHTMLWindow2
	{
		IHTMLDocument2 document { get; }
		IHTMLEventObj @event { get; }
		IHTMLFramesCollection2 frames { get; }
		IHTMLLocation location { get; }
		IHTMLScreen screen { get; }
		IHTMLOptionElementFactory Option { get; }
		IHTMLWindow2 self { get; }
		IHTMLWindow2 top { get; }
		IHTMLWindow2 parent { get; }
		object opener { get; }
		string name { get; }
		string status { get; set; }
		bool closed { get; }
		void alert(string message);
		bool confirm(string message);
		void showHelp(string helpURL, string helpArg, string features);
		void focus();
		void blur();
		void close();
		void moveTo(int x, int y);
		void moveBy(int x, int y);
		void resizeTo(int x, int y);
		void resizeBy(int x, int y);
		IHTMLWindow2 open(string url, string name, string features, bool replace);
		/// <summary>
		/// Interop execScript returns the script's value as object; here it returns nothing.
		/// </summary>
		void execScript(string code, string language);
		int setTimeout(string expression, int msec, ref object language);
		int setInterval(string expression, int msec, ref object language);
		void clearInterval(int timerID);
	}
}
