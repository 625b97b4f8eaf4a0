/*
 * The flow monitor: while the server's flow monitor settings have it on, the task events and the
 * flow records of the tasks are collected here, and buildXML puts them into the next message as
 * <flwmtr_msg><act type="E|R" info="break level or event" val="state"/>...</flwmtr_msg>.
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
				queue.Add(new Object[]{'E', brkLevel, state});
		}

		protected internal virtual void addTaskFlowRec(int id, int state)
		{
			if (enabled)
				queue.Add(new Object[]{'R', id, state});
		}

		/// <summary> Reads the settings of the flwmtr_config tag at the parser's index: enabled ("1" or "0").</summary>
		protected internal virtual void fillData()
		{
			ArrayList attrs = MGData.getAttributes(clientManager.getXMLParser());
			for (int i = 0; i < attrs.Count; i += 2)
				if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_ENABLED))
					enabled = XMLparser.getBoolean((String)attrs[i + 1]);
				else
					clientManager.writeErrorToLog("in FlowMonitorQueue.fillData(): unknown attribute: " + attrs[i]);
		}

		protected internal virtual bool isEmpty()
		{
			return queue.Count == 0;
		}

		/// <summary> Writes the collected records into the message and empties the queue.</summary>
		protected internal virtual void buildXML(System.Text.StringBuilder message)
		{
			message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_FLWMTR_MSG + ConstInterface.TAG_CLOSE);
			for (int i = 0; i < queue.Count; i++)
			{
				Object[] act = (Object[])queue[i];
				message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_FLWMTR_ACT + " " +
					ConstInterface.MG_ATTR_TYPE + "=\"" + act[0] + "\" " + ConstInterface.MG_ATTR_INFO + "=\"" + act[1] + "\" " +
					ConstInterface.MG_ATTR_VALUE + "=\"" + act[2] + "\"" + ConstInterface.TAG_TERM);
			}
			message.Append("\n</" + ConstInterface.MG_TAG_FLWMTR_MSG + ConstInterface.TAG_CLOSE);
			queue.Clear();
		}
	}
}
