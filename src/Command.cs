/*
 * A command between the client and the server. The create* factories make the commands that go to
 * the server (an event of a task, the execution of an operation, an unload, a stand-alone program to
 * open) and buildXML writes them into the message as <command type=".." .../>. fillData reads a
 * command that comes in the data or in a reply, and execute runs it: open a window, refresh a task,
 * abort a task, a result. execTopWindowOverlay sends an unload that overlays the top window.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class Command
	{
		private readonly ClientManager clientManager;
		private char type;
		private String taskId;
		private int magicEvent = Int32.MinValue;
		private int recordId = Int32.MinValue;
		private RunTimeEvent evt;
		private bool nonReversibleExit;
		private String handlerId;
		private int operIdx = Int32.MinValue;
		private int ditIdx = Int32.MinValue;
		private String val;
		private String prgName;
		private String overlayId;
		private String frame;

		private Command(char type_, String taskId_, ClientManager clientManager_)
		{
			type = type_;
			taskId = taskId_;
			clientManager = clientManager_;
		}

		/// <summary> A command read from the data by fillData.</summary>
		protected internal Command(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal static Command createEventCommand(String taskId, int magicEvent, ClientManager clientManager)
		{
			Command cmd = new Command(ConstInterface.CMD_TYPE_EVENT, taskId, clientManager);
			cmd.magicEvent = magicEvent;
			return cmd;
		}

		protected internal static Command createRealRefreshCommand(String taskId, int magicEvent, ClientManager clientManager, RunTimeEvent evt)
		{
			Command cmd = createEventCommand(taskId, magicEvent, clientManager);
			cmd.evt = evt;
			return cmd;
		}

		protected internal static Command createScreenRefreshCommand(String taskId, int magicEvent, int recordId, ClientManager clientManager)
		{
			Command cmd = createEventCommand(taskId, magicEvent, clientManager);
			cmd.recordId = recordId;
			return cmd;
		}

		/// <summary> The exit (internal event 14) of the task, which its handlers cannot undo.</summary>
		protected internal static Command createNonReversibleExitCommand(String taskId, ClientManager clientManager)
		{
			Command cmd = createEventCommand(taskId, 14, clientManager);
			cmd.nonReversibleExit = true;
			return cmd;
		}

		/// <summary> The operation operIdx of a handler, or the select program of the control at ditIdx with its value val.</summary>
		protected internal static Command createExecOperCommand(String taskId, String handlerId, int operIdx, int ditIdx, String val, ClientManager clientManager, bool selectPrg)
		{
			Command cmd = new Command(ConstInterface.CMD_TYPE_EXECOPER, taskId, clientManager);
			cmd.handlerId = handlerId;
			cmd.operIdx = operIdx;
			cmd.ditIdx = ditIdx;
			cmd.val = val;
			return cmd;
		}

		protected internal static Command createStandAloneCmd(String taskId, String prgName, ClientManager clientManager)
		{
			Command cmd = new Command(ConstInterface.CMD_TYPE_OPENURL, taskId, clientManager);
			cmd.prgName = prgName;
			return cmd;
		}

		protected internal static Command createUnloadCommand(ClientManager clientManager)
		{
			return new Command(ConstInterface.CMD_TYPE_UNLOAD, null, clientManager);
		}

		/// <summary> Writes the command into the message; standAlone marks the request that opens a stand-alone program.</summary>
		protected internal virtual void buildXML(StringBuilder message, bool standAlone)
		{
			message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_COMMAND);
			appendAttr(message, ConstInterface.MG_ATTR_TYPE, "" + type);
			appendAttr(message, ConstInterface.MG_ATTR_TASKID, taskId);
			if (magicEvent != Int32.MinValue)
				appendAttr(message, ConstInterface.MG_ATTR_MAGICEVENT, "" + magicEvent);
			if (nonReversibleExit)
				appendAttr(message, ConstInterface.MG_ATTR_REVERSIBLE, "0");
			if (evt != null)
				appendAttr(message, ConstInterface.MG_ATTR_REALREFRESH, evt.getRefreshType() ? "1" : "0");
			if (recordId != Int32.MinValue)
				appendAttr(message, ConstInterface.MG_ATTR_TOP_REC_ID, "" + recordId);
			appendAttr(message, ConstInterface.MG_ATTR_HANDLERID, handlerId);
			if (operIdx != Int32.MinValue)
				appendAttr(message, ConstInterface.MG_ATTR_OPER_IDX, "" + operIdx);
			if (ditIdx != Int32.MinValue)
				appendAttr(message, ConstInterface.MG_ATTR_DITIDX, "" + ditIdx);
			if (val != null)
				appendAttr(message, ConstInterface.MG_ATTR_VALUE, val);
			if (prgName != null)
				appendAttr(message, ConstInterface.MG_ATTR_NAME, clientManager.getXMLParser().ChangeToSpecial(prgName));
			if (standAlone)
				appendAttr(message, ConstInterface.MG_ATTR_STANDALONE, "1");
			appendAttr(message, ConstInterface.MG_ATTR_OVERLAY, overlayId);
			message.Append(ConstInterface.TAG_TERM);
		}

		internal static void appendAttr(StringBuilder message, String name, String value)
		{
			if (value != null)
				message.Append(" " + name + "=" + ConstInterface.XML_ATTR_DELIM + value + ConstInterface.XML_ATTR_DELIM);
		}

		/// <summary> Reads the command whose tag the parser is at, and leaves the parser after it.</summary>
		protected internal virtual void fillData()
		{
			System.Collections.ArrayList tokens = MGData.getAttributes(clientManager.getXMLParser());
			for (int i = 0; i < tokens.Count; i += 2)
			{
				String attr = (String)tokens[i];
				String value = (String)tokens[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_TYPE))
					type = value[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_TASKID))
					taskId = value;
				else if (attr.Equals(ConstInterface.MG_ATTR_FRAME))
					frame = value;
				else
					clientManager.writeErrorToLog("in Command.fillData() unknown attribute: " + attr);
			}
		}

		/// <summary> Runs a command that came from the server; exp is the expression the server call was made for, if any.</summary>
		protected internal virtual void execute(Expression exp)
		{
			Task task = (taskId == null) ? null : clientManager.getMgDataTab().getTaskByID(taskId);
			if (task == null && type != ConstInterface.CMD_TYPE_RESULT)
			{
				if (type != ConstInterface.CMD_TYPE_ABORT || !clientManager.getEventsManager().ignoreUnknownAbort())
					clientManager.writeErrorToLog("in Command.execute() no task " + taskId + " for command " + type);
				return;
			}
			switch (type)
			{
				case ConstInterface.CMD_TYPE_OPEN_WINDOW:
					clientManager.getGUIManager().openWin(task, frame, null, null, false, false);
					break;

				case ConstInterface.CMD_TYPE_RECOMPUTE:
					task.refreshDisplay(true);
					break;

				case ConstInterface.CMD_TYPE_ABORT:
					task.endTask(false, false);
					break;

				case ConstInterface.CMD_TYPE_RESULT:
					// a result answers a call made for an expression (exp); no call of the client waits for one
					break;

				default:
					clientManager.writeErrorToLog("in Command.execute() unknown command type " + type);
					break;
			}
		}

		/// <summary>
		/// The top window is taken over by the task overlayingTaskId: the unload goes to the server
		/// at once, and the reply brings what the window shows next.
		/// </summary>
		protected internal virtual void execTopWindowOverlay(String overlayingTaskId)
		{
			overlayId = overlayingTaskId;
			clientManager.getMgDataTab().getMGData(0).getServerCmdsTab().addCmd(this);
			clientManager.getServer().callAppServer(false);
		}
	}
}
