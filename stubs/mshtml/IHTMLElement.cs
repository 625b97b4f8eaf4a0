// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLElement.
namespace mshtml
{
	public interface IHTMLElement
	{
		object document { get; }
		IHTMLElement parentElement { get; }
		IHTMLElement offsetParent { get; }
		IHTMLStyle style { get; }
		/// <summary>
		/// Here id and innerText are read-only; the interop ones are settable.
		/// </summary>
		string id { get; }
		string tagName { get; }
		string className { get; set; }
		string title { get; set; }
		string innerHTML { get; set; }
		string innerText { get; }
		int offsetLeft { get; }
		int offsetTop { get; }
		int offsetWidth { get; }
		int offsetHeight { get; }
		object getAttribute(string strAttributeName, int lFlags);
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
		void insertAdjacentHTML(string where, string html);
	}
}
