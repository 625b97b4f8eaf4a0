/*
 * The data of one window: its tasks, the commands to run on the client and to send to the server,
 * the expression and timer handlers, and the worker thread that runs ClientManager.Run for it (the
 * thread's name, MG_THREAD + id, tells Run which window it serves). The page's events and the GUI
 * commands go through the events manager's queues, which every worker and the browser's thread
 * share. A modal window's thread waits for its parent's startSon, and the parent waits in
 * waitForSon until the son's thread calls sonFinished.
 */
using System;
using System.Threading;

namespace browserClient
{
	internal class MGData
	{
		private readonly ClientManager clientManager;
		private readonly int id;
		private readonly MGData parent;
		private readonly bool modal;
		private TasksTable tasksTab = null;
		private HandlersTable expHandlers = null;
		private HandlersTable timerHandlers = null;
		private CommandsTable clientCmdsTab = new CommandsTable();
		private CommandsTable serverCmdsTab = new CommandsTable();
		private WaitEvent sonStarted = new WaitEvent();
		private WaitEvent sonDone = new WaitEvent();
		private Thread thread = null;
		private char unloadStateVal = 'N';
		private bool f1pressed = false;
		private String frameName = null;
		private String winName = null;

		protected internal MGData(ClientManager clientManager_, int id_, Task callingTask, bool isModal_)
		{
			clientManager = clientManager_;
			id = id_;
			parent = (callingTask == null) ? null : callingTask.getMGData();
			modal = isModal_;
		}

		/// <summary> Reads the window's data from the parser's current position.</summary>
		protected internal virtual void fillData(bool isServerResponse, Task callingTask)
		{
			throw new NotImplementedException("MGData.fillData: not written yet");
		}

		/// <summary> Starts the window's worker thread.</summary>
		/// <returns> true when the window is modal</returns>
		protected internal virtual bool startThread()
		{
			thread = new Thread(new ThreadStart(clientManager.Run));
			thread.Name = ConstInterface.MG_THREAD + id;
			thread.IsBackground = true;
			thread.Start();
			return modal;
		}

		protected internal virtual bool isAlive()
		{
			return thread != null && thread.IsAlive;
		}

		protected internal virtual void copyUnframedCmds()
		{
			System.Collections.ArrayList cmds = clientManager.getUnframedCmds();
			for (int i = 0; i < cmds.Count; i++)
				clientCmdsTab.addCmd((Command) cmds[i]);
		}

		protected internal virtual void putJsEvent(JSeventDetails jsed, bool startWork)
		{
			if (startWork)
				clientManager.getEventsManager().setEndOfWork(false);
			clientManager.getEventsManager().getJSEventsQueue().put(jsed);
		}

		/// <summary> Waits until an event of the page arrives.</summary>
		protected internal virtual JSeventDetails getJsEvent()
		{
			return (JSeventDetails) clientManager.getEventsManager().getJSEventsQueue().get(false);
		}

		protected internal virtual void putGuiCmd(Object cmd)
		{
			clientManager.getEventsManager().getGuiCmdsQueue().put(cmd);
		}

		/// <returns> the next GUI command, or null when none waits</returns>
		protected internal virtual Object getGuiCmd()
		{
			return clientManager.getEventsManager().getGuiCmdsQueue().get(true);
		}

		protected internal virtual void startSon()
		{
			sonStarted.signal();
		}

		protected internal virtual void waitForStart()
		{
			sonStarted.startWait(- 1);
		}

		protected internal virtual void sonFinished()
		{
			sonDone.signal();
		}

		protected internal virtual void waitForSon()
		{
			sonDone.startWait(- 1);
		}

		protected internal virtual int getId()
		{
			return id;
		}

		protected internal virtual MGData getParentMGdata()
		{
			return parent;
		}

		protected internal virtual bool isModal()
		{
			return modal;
		}

		protected internal virtual bool isAborting()
		{
			Task task = getFirstTask();
			return task != null && task.isAborting();
		}

		protected internal virtual TasksTable getTaskTab()
		{
			return tasksTab;
		}

		protected internal virtual Task getFirstTask()
		{
			if (tasksTab == null || tasksTab.getSize() == 0)
				return null;
			return tasksTab.getTask(0);
		}

		protected internal virtual Task getTask(String taskId)
		{
			for (int i = 0; tasksTab != null && i < tasksTab.getSize(); i++)
			{
				Task task = tasksTab.getTask(i);
				if (task.getTaskId().Equals(taskId))
					return task;
			}
			return null;
		}

		protected internal virtual int getControlIdx(Control ctrl, bool exact)
		{
			return ctrl.getTask().getForm().getControlIdx(ctrl);
		}

		protected internal virtual CommandsTable getClientCmdsTab()
		{
			return clientCmdsTab;
		}

		protected internal virtual CommandsTable getServerCmdsTab()
		{
			return serverCmdsTab;
		}

		protected internal virtual HandlersTable getExpHandlers()
		{
			return expHandlers;
		}

		protected internal virtual HandlersTable getTimerHandlers()
		{
			return timerHandlers;
		}

		protected internal virtual ColorTable getColorTable()
		{
			return clientManager.getColorTable();
		}

		protected internal virtual String getHttpReq()
		{
			return clientManager.getEventsManager().getHttpReq();
		}

		protected internal virtual char unloadState()
		{
			return unloadStateVal;
		}

		protected internal virtual void setUnloadState(char state)
		{
			unloadStateVal = state;
		}

		protected internal virtual bool F1pressed()
		{
			return f1pressed;
		}

		protected internal virtual void setF1pressed(bool val)
		{
			f1pressed = val;
		}

		protected internal virtual String getFrameName()
		{
			return frameName;
		}

		protected internal virtual void setFrameName(String name)
		{
			frameName = name;
		}

		protected internal virtual String getWinName()
		{
			return winName;
		}

		protected internal virtual void setWinName(String name)
		{
			winName = name;
		}
	}
}
