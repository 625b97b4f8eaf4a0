// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLInputElement.
namespace mshtml
{
	public interface IHTMLInputElement
	{
		string type { get; }
		string value { get; set; }
		bool @checked { get; set; }
		void select();
		IHTMLTxtRange createTextRange();
	}
}
