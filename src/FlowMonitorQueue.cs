/*
 * The flow monitor: while the server's flow monitor settings have it on, the task events and the
 * flow records of the tasks are collected here, and buildXML puts them into the next message.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class FlowMonitorQueue
	{
		private ArrayList queue = new ArrayList();
		/// <summary> Set from the flow monitor settings that come with the data.</summary>
		private bool enabled = false;
		private readonly ClientManager clientManager;

		protected internal FlowMonitorQueue(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal virtual void addTaskEvent(String brkLevel, int state)
		{
			if (enabled)
				queue.Add(new Object[]{brkLevel, state});
		}

		protected internal virtual void addTaskFlowRec(int id, int state)
		{
			if (enabled)
				queue.Add(new Object[]{id, state});
		}

		protected internal virtual bool isEmpty()
		{
			return queue.Count == 0;
		}

		protected internal virtual void buildXML(System.Text.StringBuilder message)
		{
			throw new NotImplementedException("FlowMonitorQueue.buildXML: not written yet");
		}
	}
}
