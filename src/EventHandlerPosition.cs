/*
 * The walk over the handlers that fit a run time event, in the order EventsManager runs them: init
 * starts it for an event, getNext gives the next handler or null at the end.
 */
using System;

namespace browserClient
{
	internal class EventHandlerPosition
	{
		private readonly ClientManager clientManager;

		protected internal EventHandlerPosition(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal virtual void init(RunTimeEvent rtEvt)
		{
			throw new NotImplementedException("EventHandlerPosition.init: not written yet");
		}

		protected internal virtual EventHandler getNext()
		{
			throw new NotImplementedException("EventHandlerPosition.getNext: not written yet");
		}

		/// <summary> The next handler for rtEvt, the event that a handler's run put in place of the one
		/// the walk began with.</summary>
		protected internal virtual EventHandler getNext(RunTimeEvent rtEvt)
		{
			throw new NotImplementedException("EventHandlerPosition.getNext: not written yet");
		}
	}
}
