// Stands in for the browser's frames collection: the windows of a document's iframes, found by
// position or by the frame's name or id.
using System;
using System.Collections.Generic;

namespace mshtml
{
	public class HTMLFramesCollection : FramesCollection
	{
		private readonly List<HTMLIFrameElement> frames;

		internal HTMLFramesCollection(List<HTMLIFrameElement> frames)
		{
			this.frames = frames;
		}

		public int length
		{
			get { return frames.Count; }
		}

		public Object item(ref Object pvarIndex)
		{
			if (pvarIndex is int)
				return (int)pvarIndex >= 0 && (int)pvarIndex < frames.Count ? frames[(int)pvarIndex].window() : null;
			foreach (HTMLIFrameElement frame in frames)
			{
				if (frame.id == (String)pvarIndex || Equals(frame.getAttribute("name", 0), pvarIndex))
					return frame.window();
			}
			return null;
		}
	}
}
