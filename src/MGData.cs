/*
 * The data of one window: its tasks, the commands to run on the client and to send to the server,
 * the expression and timer handlers, and the worker thread that runs ClientManager.Run for it (the
 * thread's name, MG_THREAD + id, tells Run which window it serves). The page's events and the GUI
 * commands go through the events manager's queues, which every worker and the browser's thread
 * share. A modal window's thread waits for its parent's startSon, and the parent waits in
 * waitForSon until the son's thread calls sonFinished.
 * The data is a row of tags, optionally inside <xml id="MGDATA">: context (id, ver, subver), httpreq
 * (val), env, colortable, kbdmap, compmainprg (ctl_idx list), userevents, helptable, flwmtr_config,
 * the tasks, eventsqueue and command. A container tag always has its end tag; booleans are "1" or
 * "0"; texts carry XMLparser.ChangeSpecial's escapes; values are in the form records keep them.
 */
using System;
using System.Collections;
using System.Text;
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
		private HandlersTable expHandlers = new HandlersTable();
		private HandlersTable timerHandlers = new HandlersTable();
		private KeyboardMappingTable kbdMap = null;
		private ArrayList userEvents = new ArrayList();
		private ArrayList helpItems = new ArrayList();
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
			XMLparser xmlParser = clientManager.getXMLParser();
			while (initInnerObjects(xmlParser, xmlParser.getNextTag(), callingTask))
				;
			if (!isServerResponse)
				setCtrlsHtmlIds();
		}

		private bool initInnerObjects(XMLparser xmlParser, String foundTagName, Task callingTask)
		{
			EventsManager eventsManager = clientManager.getEventsManager();
			if (foundTagName == null)
				return false;
			if (foundTagName.Equals(ConstInterface.MG_TAG_XML))
				xmlParser.setCurrIndex2EndOfTag();
			else if (foundTagName.Equals("/" + ConstInterface.MG_TAG_XML))
			{
				xmlParser.setCurrIndex2EndOfTag();
				return false;
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_CONTEXT))
			{
				ArrayList attrs = getAttributes(xmlParser);
				for (int i = 0; i < attrs.Count; i += 2)
				{
					String attr = (String)attrs[i], val = (String)attrs[i + 1];
					if (attr.Equals(ConstInterface.MG_ATTR_ID))
						eventsManager.setContextId(val);
					else if (attr.Equals(ConstInterface.MG_ATTR_VER))
						eventsManager.setVer(XMLparser.getInt(val));
					else if (attr.Equals(ConstInterface.MG_ATTR_SUBVER))
						eventsManager.setSubVer(XMLparser.getInt(val));
					else
						clientManager.writeErrorToLog("in MGData.initInnerObjects(): unknown attribute of <context>: " + attr);
				}
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_HTTPREQ))
			{
				eventsManager.setHttpReq(xmlParser.ChangeSpecial((String)getAttributes(xmlParser)[1]));
				clientManager.startServer();
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_ENV))
				clientManager.getEnvironment().fillData();
			else if (foundTagName.Equals(ConstInterface.MG_TAG_COLORTABLE))
				clientManager.getColorTable().fillData();
			else if (foundTagName.Equals(ConstInterface.MG_TAG_KBDMAP))
			{
				kbdMap = new KeyboardMappingTable(clientManager);
				kbdMap.fillData();
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_COMPMAINPRG))
			{
				CompMainPrgTable compMainPrgTab = new CompMainPrgTable();
				compMainPrgTab.fillData(clientManager);
				eventsManager.setCompMainPrgTab(compMainPrgTab);
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_USER_EVENTS))
				userEvents.AddRange(readEvents(xmlParser));
			else if (foundTagName.Equals(ConstInterface.MG_TAG_HELPTABLE))
			{
				xmlParser.setCurrIndex2EndOfTag();
				while (ConstInterface.MG_TAG_HELPITEM.Equals(xmlParser.getNextTag()))
					helpItems.Add(xmlParser.ChangeSpecial((String)getAttributes(xmlParser)[1]));
				xmlParser.setCurrIndex2EndOfTag();
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_FLWMTR_CONFIG))
				eventsManager.getFlowMonitorQueue().fillData();
			else if (foundTagName.Equals(ConstInterface.MG_TAG_TASK))
			{
				if (tasksTab == null)
					tasksTab = new TasksTable();
				(getTaskOfTag(xmlParser) ?? new Task(clientManager)).fillData(this, callingTask);
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_TASKURL))
				xmlParser.evaluatedTaskURL(id, callingTask, clientManager.getGUIManager());
			else if (foundTagName.Equals(ConstInterface.MG_TAG_EVENTS_QUEUE))
			{
				foreach (RunTimeEvent evt in readEvents(xmlParser))
					eventsManager.addToTail(evt);
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_COMMAND))
				clientCmdsTab.fillData(clientManager);
			else
			{
				clientManager.writeErrorToLog("There is no such tag in MGData.initInnerObjects(): " + foundTagName);
				xmlParser.setCurrIndex2EndOfTag();
			}
			return true;
		}

		/// <returns> the events inside the container tag at the parser's index</returns>
		private ArrayList readEvents(XMLparser xmlParser)
		{
			ArrayList events = new ArrayList();
			xmlParser.setCurrIndex2EndOfTag();
			while (ConstInterface.MG_TAG_EVENT.Equals(xmlParser.getNextTag()))
			{
				RunTimeEvent evt = new RunTimeEvent((Control)null, clientManager);
				evt.fillData(null);
				events.Add(evt);
			}
			xmlParser.setCurrIndex2EndOfTag();
			return events;
		}

		/// <summary>
		/// Reads the attributes of the tag at the parser's index and moves the index past the tag.
		/// </summary>
		/// <returns> the attributes' names and values, one after the other</returns>
		internal static ArrayList getAttributes(XMLparser xmlParser)
		{
			int endOfTag = xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, xmlParser.getCurrIndex());
			String tag = xmlParser.getXMLsubstring(endOfTag).Trim().TrimEnd('/');
			int attrsIdx = tag.IndexOfAny(new char[]{' ', '\t', '\r', '\n'});
			xmlParser.setCurrIndex(endOfTag + 1);
			return (attrsIdx < 0 ? new ArrayList() : XMLparser.getTokens(tag.Substring(attrsIdx), ConstInterface.XML_ATTR_DELIM));
		}

		/// <returns> the task of the window whose id the task tag at the parser's index gives, or null</returns>
		internal Task getTaskOfTag(XMLparser xmlParser)
		{
			int tagIdx = xmlParser.getCurrIndex();
			ArrayList attrs = getAttributes(xmlParser);
			xmlParser.setCurrIndex(tagIdx);
			for (int i = 0; i < attrs.Count; i += 2)
				if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_ID))
					return getTask((String)attrs[i + 1]);
			return null;
		}

		/// <summary> Gives the controls of the window's forms the numbers the page knows them by.</summary>
		private void setCtrlsHtmlIds()
		{
			StringBuilder names = new StringBuilder();
			ArrayList ctrls = new ArrayList();
			for (int i = 0; tasksTab != null && i < tasksTab.getSize(); i++)
			{
				Form form = tasksTab.getTask(i).getForm();
				for (int j = 0; form != null && form.getCtrl(j) != null; j++)
				{
					ctrls.Add(form.getCtrl(j));
					names.Append(form.getCtrl(j).getHtmlNames());
				}
			}
			if (ctrls.Count == 0)
				return;
			String[] ids = XMLparser.tokenize(clientManager.getGUIManager().getCtrlIds(names.ToString(), id), ConstInterface.COM_DELIMITER);
			for (int i = 0; i < ctrls.Count; i++)
				((Control)ctrls[i]).setHtmlId(ids);
		}

		/// <summary> Starts the window's worker thread.</summary>
		/// <returns> true when the window is modal</returns>
		// The main window and each modal window get a worker thread of their own; a window that is not
		// modal is started by its opener's thread (GUIManager.openWin) and served by it.
		protected internal virtual bool startThread()
		{
			if (id != 0 && !modal && getParentMGdata() != null)
			{
				thread = getParentMGdata().thread;
				return modal;
			}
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

		/// <returns> the keyboard map that came with the window's data, or null</returns>
		protected internal virtual KeyboardMappingTable getKbdMap()
		{
			return kbdMap;
		}

		/// <returns> the user event at idx (0 up) of the window's data</returns>
		protected internal virtual Event getUserEvent(int idx)
		{
			return (Event)userEvents[idx];
		}

		/// <returns> the place of the user event evt in the window's data, or -1</returns>
		protected internal virtual int getUserEventIdx(Event evt)
		{
			return userEvents.IndexOf(evt);
		}

		/// <returns> the help item idx (1 up) of the window's data, or null when there is none</returns>
		protected internal virtual String getHelpItem(int idx)
		{
			return (idx < 1 || idx > helpItems.Count ? null : (String)helpItems[idx - 1]);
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
