/*
 * The walk over the handlers that fit a run time event, in the order EventsManager runs them: init
 * starts it for an event, getNext gives the next handler or null at the end. Each task gives its
 * handlers bound to the event's control first, then those bound to none; the walk goes from the
 * event's task up the task tree to the main program, except for the internal events of a task's
 * own levels (record and control prefix, suffix ...), which only that task handles.
 */
using System;

namespace browserClient
{
	internal class EventHandlerPosition
	{
		// internal events from this code on belong to their own task's handlers only
		private const int FORCE_EVENTS_THRESHOLD = 1000;

		private readonly ClientManager clientManager;
		private RunTimeEvent rtEvt;
		private Task task;
		private Task mainProg;
		private bool specific;
		private int handlerIdx;

		protected internal EventHandlerPosition(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		/// <summary> Starts the walk at the specific handlers of the event's task.</summary>
		protected internal virtual void init(RunTimeEvent rtEvt_)
		{
			rtEvt = rtEvt_;
			task = rtEvt.getTask();
			mainProg = (task == null) ? null : clientManager.getMgDataTab().getMainProgByCtlIdx(task.getCompIdx());
			specific = true;
			handlerIdx = -1;
		}

		/// <returns> the next handler of the event: in each task the specific handlers, then the
		/// non-specific ones, going from the event's task up to the root and then to its main program</returns>
		protected internal virtual EventHandler getNext()
		{
			while (task != null)
			{
				HandlersTable handlersTab = task.getHandlersTab();
				while (handlersTab != null && ++handlerIdx < handlersTab.getSize())
				{
					EventHandler handler = handlersTab.getHandler(handlerIdx);
					if (specific ? handler.isSpecificHandlerOf(rtEvt) : handler.isNonSpecificHandlerOf(rtEvt))
						return handler;
				}
				handlerIdx = -1;
				specific = !specific;
				if (specific)
					task = nextTask();
			}
			return null;
		}

		/// <summary> The next handler for rtEvt, the event that a handler's run put in place of the one
		/// the walk began with.</summary>
		protected internal virtual EventHandler getNext(RunTimeEvent rtEvt_)
		{
			rtEvt = rtEvt_;
			return getNext();
		}

		private Task nextTask()
		{
			if (rtEvt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && rtEvt.getInternalCode() >= FORCE_EVENTS_THRESHOLD)
				return null;
			Task next = task.getParent();
			if (next == null && mainProg != null && mainProg != task)
				next = mainProg;
			if (next == mainProg)
				mainProg = null;
			return next;
		}
	}
}
