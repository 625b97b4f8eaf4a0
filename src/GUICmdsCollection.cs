/*
 * Keeps GUI commands in an ordered list of batches and runs them against a page window's data: new
 * commands join the last batch, another collection's batches are appended, and execute runs the
 * batches in order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace browserClient {

	/// <summary>
	/// Collection of Gui Commands. 
	/// </summary> 
	public class GUICmdsCollection {
		private ArrayList commands;

		private GUIManager guiManager;
		/// <summary>
		/// GUI commands manager constr.
		/// </summary>
		internal GUICmdsCollection (GUIManager guiManager) {
			commands = new ArrayList ();
			this.guiManager = guiManager;
		}

		/// <summary>
		/// Adds new Command to Command list. 
		/// </summary>
		protected internal virtual void addCSCommand (int cmdType, Object[] args) {
			// An empty list gets its first batch here, and after that every command joins the last
			// batch.
			if(commands.Count==0){
				commands.Add(new GUICommands(guiManager));
			}
			((GUICommands)commands[commands.Count-1]).addCsCommand(cmdType, args);
		}
      
		/// <summary>
		/// Copies list to this. 
		/// </summary>
		protected internal virtual void addCollection (GUICmdsCollection list) {
			// Appended batches come after this collection's own and keep their order.
			commands.AddRange(list.commands); 
		}

		internal virtual GUICommands getCommandAt (int index) {
			// An index outside 0 to getSize()-1 throws ArgumentOutOfRangeException.
			return (GUICommands) commands[index];
		}

		/// <summary>
		/// Returns the size of Command list. 
		/// </summary>
		protected internal virtual int getSize() {
			return commands.Count;
		}
      
		/// <summary>
		/// Executes the GUI commands. 
		/// </summary>
		internal virtual void execute(DOMWndData executer) {
			for(int i=0;i<commands.Count;i++){			//execute commands
				((GUICommands)commands[i]).execCommands(executer);
			}
		}
		
	}
}
