// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLStyle2.
namespace mshtml
{
	public interface IHTMLStyle2
	{
		string direction { get; }
		string position { get; set; }
	}
}
