// Stands in for the browser's window.location: replace loads another page into the window.
namespace mshtml
{
	public class HTMLLocation : IHTMLLocation
	{
		private readonly HTMLWindow win;

		internal HTMLLocation(HTMLWindow win)
		{
			this.win = win;
		}

		public void replace(string bstr)
		{
			win.navigate(bstr, null);
		}
	}
}
