/*
 * A command that the client sends to the server: an event of a task, the execution of an operation,
 * an unload, a stand-alone program to open. The create* factories store what the command carries;
 * buildXML writes it into the message and execTopWindowOverlay runs an unload that overlays the top
 * window.
 */
using System;

namespace browserClient
{
	internal class Command
	{
		private readonly ClientManager clientManager;
		private readonly char type;
		private String taskId;
		private int magicEvent;
		private int recordId;
		private RunTimeEvent evt;
		private bool nonReversibleExit;
		private String handlerId;
		private int operIdx;
		private int ditIdx;
		private String val;
		private bool selectPrg;
		private String prgName;

		private Command(char type_, String taskId_, ClientManager clientManager_)
		{
			type = type_;
			taskId = taskId_;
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

		protected internal static Command createNonReversibleExitCommand(String taskId, ClientManager clientManager)
		{
			Command cmd = new Command(ConstInterface.CMD_TYPE_EVENT, taskId, clientManager);
			cmd.nonReversibleExit = true;
			return cmd;
		}

		protected internal static Command createExecOperCommand(String taskId, String handlerId, int operIdx, int ditIdx, String val, ClientManager clientManager, bool selectPrg)
		{
			Command cmd = new Command(ConstInterface.CMD_TYPE_EXECOPER, taskId, clientManager);
			cmd.handlerId = handlerId;
			cmd.operIdx = operIdx;
			cmd.ditIdx = ditIdx;
			cmd.val = val;
			cmd.selectPrg = selectPrg;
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

		protected internal virtual void buildXML(System.Text.StringBuilder message, bool standAlone)
		{
			throw new NotImplementedException("Command.buildXML: not written yet");
		}

		protected internal virtual void execTopWindowOverlay(String overlayingTaskId)
		{
			throw new NotImplementedException("Command.execTopWindowOverlay: not written yet");
		}
	}
}
