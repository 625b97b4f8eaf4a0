/*
 * A handler of a task: the event it handles and the operations it runs when that event happens.
 * execute tells through RetVals whether the event goes on to the next handlers and whether it
 * stays enabled.
 */
using System;

namespace browserClient
{
	internal class EventHandler
	{
		private Task task;
		private Event evt;

		protected internal virtual Task getTask()
		{
			return task;
		}

		protected internal virtual Event getEvent()
		{
			return evt;
		}

		protected internal virtual RetVals execute(RunTimeEvent rtEvt)
		{
			throw new NotImplementedException("EventHandler.execute: not written yet");
		}

		protected internal virtual bool isSpecificHandlerOf(RunTimeEvent rtEvt)
		{
			throw new NotImplementedException("EventHandler.isSpecificHandlerOf: not written yet");
		}

		protected internal virtual bool isNonSpecificHandlerOf(RunTimeEvent rtEvt)
		{
			throw new NotImplementedException("EventHandler.isNonSpecificHandlerOf: not written yet");
		}

		protected internal virtual bool argsMatch(ExpressionEvaluator.ExpVal[] args)
		{
			throw new NotImplementedException("EventHandler.argsMatch: not written yet");
		}

		internal class RetVals
		{
			internal bool propagate;
			internal bool enabled;
		}
	}
}
