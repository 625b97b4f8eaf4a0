/*
 * A list of commands: the client's commands of a window (read from the data or a reply by fillData,
 * run by executeCommands), or the commands that wait to go to the server with the next message
 * (buildXML). Both empty the list once done.
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	internal class CommandsTable
	{
		private ArrayList cmds = new ArrayList();

		protected internal virtual void addCmd(Command cmd)
		{
			cmds.Add(cmd);
		}

		/// <summary> Reads the command whose tag the parser is at.</summary>
		protected internal virtual void fillData(ClientManager clientManager)
		{
			Command cmd = new Command(clientManager);
			cmd.fillData();
			cmds.Add(cmd);
		}

		protected internal virtual void buildXML(StringBuilder message)
		{
			for (int i = 0; i < cmds.Count; i++)
				((Command)cmds[i]).buildXML(message, false);
			cmds.Clear();
		}

		/// <summary> Runs the commands in their order; commands that they add wait for the next run.</summary>
		protected internal virtual void executeCommands(Expression exp)
		{
			ArrayList toRun = cmds;
			cmds = new ArrayList();
			for (int i = 0; i < toRun.Count; i++)
				((Command)toRun[i]).execute(exp);
		}
	}
}
