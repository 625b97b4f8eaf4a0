// Stands in for the browser's rectangles: where a text range begins on the page.
namespace mshtml
{
	public class HTMLRect : IHTMLRect
	{
		private readonly int leftPos;
		private readonly int topPos;

		internal HTMLRect(int left, int top)
		{
			leftPos = left;
			topPos = top;
		}

		public int left
		{
			get { return leftPos; }
		}

		public int top
		{
			get { return topPos; }
		}
	}
}
