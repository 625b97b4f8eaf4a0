/*
 * A table of event handlers, in the order of the data.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class HandlersTable
	{
		private ArrayList handlers = new ArrayList();

		protected internal virtual int getSize()
		{
			return handlers.Count;
		}

		protected internal virtual EventHandler getHandler(int idx)
		{
			return (EventHandler)handlers[idx];
		}

		protected internal virtual void add(EventHandler handler)
		{
			handlers.Add(handler);
		}
	}
}
