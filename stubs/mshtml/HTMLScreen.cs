// Stands in for the browser's window.screen: the page model's screen, WIDTH by HEIGHT pixels.
namespace mshtml
{
	public class HTMLScreen : IHTMLScreen
	{
		private const int WIDTH = 1280;
		private const int HEIGHT = 1024;

		public int availWidth
		{
			get { return WIDTH; }
		}

		public int availHeight
		{
			get { return HEIGHT; }
		}
	}
}
