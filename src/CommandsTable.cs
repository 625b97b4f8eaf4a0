/*
 * A list of commands: the client's commands of a window, run by executeCommands, or the commands
 * that wait to go to the server with the next message.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class CommandsTable
	{
		private ArrayList cmds = new ArrayList();

		protected internal virtual void addCmd(Command cmd)
		{
			cmds.Add(cmd);
		}

		protected internal virtual void executeCommands(Expression exp)
		{
			throw new NotImplementedException("CommandsTable.executeCommands: not written yet");
		}
	}
}
