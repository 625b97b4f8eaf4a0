// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLTxtRange.
namespace mshtml
{
	public interface IHTMLTxtRange
	{
		string text { get; set; }
		IHTMLElement parentElement();
		void select();
		void collapse(bool Start);
		int move(string Unit, int Count);
		int moveStart(string Unit, int Count);
		int moveEnd(string Unit, int Count);
	}
}
