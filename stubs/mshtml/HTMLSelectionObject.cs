// Stands in for the browser's document.selection: the selected text of the page's active element.
namespace mshtml
{
	public class HTMLSelectionObject : IHTMLSelectionObject
	{
		private readonly HTMLElement el;

		internal HTMLSelectionObject(HTMLElement el)
		{
			this.el = el;
		}

		public object createRange()
		{
			return new HTMLTxtRange(el, el.selStart, el.selEnd);
		}
	}
}
