/*
 * The arguments of a call, an event or a link: read from the data (fillList) or given as evaluated
 * values; each argument's value by its place, and the list in a URL.
 */
using System;

namespace browserClient
{
	internal class ArgumentsList
	{
		private readonly ClientManager clientManager;
		private ExpressionEvaluator.ExpVal[] vals;

		protected internal ArgumentsList(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal ArgumentsList(ExpressionEvaluator.ExpVal[] vals_, ClientManager clientManager_)
		{
			vals = vals_;
			clientManager = clientManager_;
		}

		protected internal virtual void fillList(String str, Task task)
		{
			throw new NotImplementedException("ArgumentsList.fillList: not written yet");
		}

		protected internal virtual String getArgValue(int id, char expType, int expSize)
		{
			throw new NotImplementedException("ArgumentsList.getArgValue: not written yet");
		}

		protected internal virtual String toURL(bool isMagicURL)
		{
			throw new NotImplementedException("ArgumentsList.toURL: not written yet");
		}
	}
}
