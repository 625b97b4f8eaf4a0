// Stands in for the browser's frames collection: the windows of a document's iframes, found by
// position or by the frame's name or id.
using System;

namespace mshtml
{
	public class HTMLFramesCollection : FramesCollection
	{
		private readonly HTMLElementCollection frames;

		internal HTMLFramesCollection(HTMLElementCollection frames)
		{
			this.frames = frames;
		}

		public int length
		{
			get { return frames.length; }
		}

		public Object item(ref Object pvarIndex)
		{
			HTMLIFrameElement frame = (HTMLIFrameElement)frames.item(pvarIndex, 0);
			return frame == null ? null : frame.window();
		}
	}
}
