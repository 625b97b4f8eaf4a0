/*
 * The table of the windows' data: the MGData of window n is at place n, and a deleted window leaves
 * its place empty so that the other windows keep their numbers. The current MGData is the one of the
 * GUI manager's current window. startTasksIteration and getNextTask walk the tasks of all windows.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class MGDataTable
	{
		private ArrayList mgDatas = new ArrayList();
		private int iterMgdIdx;
		private int iterTaskIdx;
		private readonly ClientManager clientManager;

		protected internal MGDataTable(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		/// <summary> Puts mgd at place idx, growing the table with empty places as needed.</summary>
		protected internal virtual void addMGData(MGData mgd, int idx)
		{
			while (mgDatas.Count <= idx)
				mgDatas.Add(null);
			mgDatas[idx] = mgd;
		}

		/// <returns> the MGData at idx, or null when there is none</returns>
		protected internal virtual MGData getMGData(int idx)
		{
			if (idx < 0 || idx >= mgDatas.Count)
				return null;
			return (MGData) mgDatas[idx];
		}

		protected internal virtual MGData getCurrMGData()
		{
			return getMGData(clientManager.getGUIManager().getCurrWnd());
		}

		protected internal virtual int getMgDataIdx(MGData mgd)
		{
			return mgDatas.IndexOf(mgd);
		}

		protected internal virtual int getSize()
		{
			return mgDatas.Count;
		}

		protected internal virtual void startTasksIteration()
		{
			iterMgdIdx = 0;
			iterTaskIdx = 0;
		}

		/// <returns> the next task of the iteration over all windows, or null at its end</returns>
		protected internal virtual Task getNextTask()
		{
			for (; iterMgdIdx < mgDatas.Count; iterMgdIdx++, iterTaskIdx = 0)
			{
				MGData mgd = getMGData(iterMgdIdx);
				TasksTable tasksTab = (mgd == null) ? null : mgd.getTaskTab();
				if (tasksTab != null && iterTaskIdx < tasksTab.getSize())
					return tasksTab.getTask(iterTaskIdx++);
			}
			return null;
		}

		protected internal virtual Task getTaskByID(String taskId)
		{
			for (int i = 0; i < mgDatas.Count; i++)
			{
				MGData mgd = getMGData(i);
				Task task = (mgd == null) ? null : mgd.getTask(taskId);
				if (task != null)
					return task;
			}
			return null;
		}

		/// <returns> the place of the window named winName, or -1</returns>
		protected internal virtual int locateWindow(String winName)
		{
			for (int i = 0; winName != null && i < mgDatas.Count; i++)
			{
				MGData mgd = getMGData(i);
				if (mgd != null && winName.Equals(mgd.getWinName()))
					return i;
			}
			return - 1;
		}

		/// <returns> the place of the window shown in the frame frameName, or -1</returns>
		protected internal virtual int locateFrame(String frameName)
		{
			for (int i = 0; frameName != null && i < mgDatas.Count; i++)
			{
				MGData mgd = getMGData(i);
				if (mgd != null && frameName.Equals(mgd.getFrameName()))
					return i;
			}
			return - 1;
		}

		/// <returns> the main program of the component ctlIdx, or null</returns>
		protected internal virtual Task getMainProgByCtlIdx(int ctlIdx)
		{
			for (int i = 0; i < mgDatas.Count; i++)
			{
				MGData mgd = getMGData(i);
				TasksTable tasksTab = (mgd == null) ? null : mgd.getTaskTab();
				for (int j = 0; tasksTab != null && j < tasksTab.getSize(); j++)
				{
					Task task = tasksTab.getTask(j);
					if (task.isMainProg() && task.getCompIdx() == ctlIdx)
						return task;
				}
			}
			return null;
		}

		/// <returns> the MGDatas whose chain of parents leads to the one at mgdIdx</returns>
		protected internal virtual MGData[] getDescendentMgds(int mgdIdx)
		{
			MGData ancestor = getMGData(mgdIdx);
			ArrayList descendents = new ArrayList();
			for (int i = 0; ancestor != null && i < mgDatas.Count; i++)
			{
				MGData mgd = getMGData(i);
				for (MGData p = (mgd == null) ? null : mgd.getParentMGdata(); p != null; p = p.getParentMGdata())
				{
					if (p == ancestor)
					{
						descendents.Add(mgd);
						break;
					}
				}
			}
			return (MGData[]) descendents.ToArray(typeof(MGData));
		}

		/// <summary> Empties the place of the MGData at idx and, when withDescendents is set, the places of
		/// its descendents.
		/// </summary>
		protected internal virtual void deleteMGDataTree(int idx, bool withDescendents)
		{
			if (withDescendents)
			{
				MGData[] descendents = getDescendentMgds(idx);
				for (int i = 0; i < descendents.Length; i++)
					mgDatas[getMgDataIdx(descendents[i])] = null;
			}
			if (idx >= 0 && idx < mgDatas.Count)
				mgDatas[idx] = null;
		}

		/// <summary> Each task whose data asked for a recovery carries it out.</summary>
		protected internal virtual void processRecovery()
		{
			startTasksIteration();
			for (Task task = getNextTask(); task != null; task = getNextTask())
				if (task.getRecovery() != ' ')
					task.processRecovery();
		}

		/// <summary>
		/// Writes the message to the server: the header, the modified records of every task and
		/// the server commands of every window, the queued events, the flow monitor's records and
		/// myMsg when given.
		/// </summary>
		protected internal virtual void buildXML(System.Text.StringBuilder message, System.Text.StringBuilder myMsg)
		{
			appendHeaderXML(message);
			for (int i = 0; i < mgDatas.Count; i++)
			{
				MGData mgd = getMGData(i);
				TasksTable tasksTab = (mgd == null) ? null : mgd.getTaskTab();
				for (int j = 0; tasksTab != null && j < tasksTab.getSize(); j++)
					tasksTab.getTask(j).getDataView().buildXML(message);
				if (mgd != null)
					mgd.getServerCmdsTab().buildXML(message);
			}
			EventsManager eventsManager = clientManager.getEventsManager();
			eventsManager.buildXML(message);
			if (!eventsManager.getFlowMonitorQueue().isEmpty())
				eventsManager.getFlowMonitorQueue().buildXML(message);
			if (myMsg != null)
				message.Append(myMsg);
		}

		/// <summary> The header of a message: the context it belongs to.</summary>
		protected internal virtual void appendHeaderXML(System.Text.StringBuilder message)
		{
			message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_CONTEXT + " " + ConstInterface.MG_ATTR_ID + "=\"" +
				clientManager.getEventsManager().getContextId() + "\"" + ConstInterface.TAG_TERM);
		}
	}
}
