/*
 * Bridges the client's tasks and controls to an HTML browser window by turning each screen
 * operation into a numbered command that GUICommands.execCs runs against a window's DOMWndData. A
 * command is either queued per window in DOMWnds and run later by execJSqueue, or run at once by
 * callCSCommand, which returns the GUI's result. callCmd runs a command directly on an ordinary
 * thread. On a Magic thread (ClientManager.isMagicThread) it puts the command on that thread's
 * MGData and blocks until executeGuiCommands stores the result in guiResultObj and signals
 * guiResultReady. The current window number picks the DOMWndData that receives commands, and
 * beforeGUICommands and afterGUICommands bracket task work so that window is switched and then
 * restored. openWin chooses or overlays a target window, polls the GUI and server until the page
 * reply arrives, loads the data and starts the new window's program.
 */
using System;
using System.Diagnostics;
 

namespace browserClient
{
	internal class GUIManager
	{	
		// Screen command ids as GUICommands.execCs dispatches them, on the ConstInterface.CS_CMD numbering
		internal const int SELECT_ROW = ConstInterface.CS_CMD_SELECT_ROW;
		internal const int FOCUS = ConstInterface.CS_CMD_FOCUS;
		internal const int SELECT = ConstInterface.CS_CMD_SELECT;
		internal const int UNSELECT = ConstInterface.CS_CMD_UN_SELECT;
		internal const int SETWINDOWID = ConstInterface.CS_CMD_SET_CURR_WND;
		internal const int GETCTRLIDS = ConstInterface.CS_CMD_GET_CTRL_IDS;
		internal const int CHANGECOLOR = ConstInterface.CS_CMD_CHANGE_CRTL_COLOR;
		internal const int SETVISIBLE = ConstInterface.CS_CMD_SET_CTRL_VISIBILITY;
		internal const int SETBORDERSVISIBLE = ConstInterface.CS_CMD_SET_TABLE_VISIBILITY;
		internal const int SETRADIOVISIBLE = ConstInterface.CS_CMD_SET_RADIO_VISIBILITY;
		internal const int SETDISABLED = ConstInterface.CS_CMD_SET_CTRL_DISABLE;
		internal const int SETBOOLATTR = ConstInterface.CS_CMD_SET_BOOL_ATTR;
		internal const int SETPOSITIONATTR = ConstInterface.CS_CMD_SET_POS_ATTR;
		internal const int SETTOOLTIP = ConstInterface.CS_CMD_SET_CTRL_TOOLTIP;
		internal const int SETIFRAMETOOLTIP = ConstInterface.CS_CMD_SET_IFRAME_TOOLTIP;
		internal const int SETSIMPLESTRING = ConstInterface.CS_CMD_SET_CTRL_STR_ATTR;
		internal const int SET_SELECTION_ROW = ConstInterface.CS_CMD_SET_SELECTION_ROWS;
		internal const int SETMAXLENGTH = ConstInterface.CS_CMD_SET_MAX_LENGTH;
		internal const int SET_HYPER_ATTRS = ConstInterface.CS_CMD_SET_HYPER_ATTR;
		internal const int SET_DOC_TITLE = ConstInterface.CS_CMD_SET_DOCUMENT_TITLE;
		internal const int WIN_LOCATION = ConstInterface.CS_CMD_WIN_LOCATION_FUNCS;
		internal const int SETDOCWALLPAPER = ConstInterface.CS_CMD_SET_DOC_WALLPAPER;
		internal const int SET_BODY_DEFUALT_CLASS = ConstInterface.CS_CMD_SET_BODY_DEFUALT_CLASS;
		internal const int CHANGEFORMCOLOR = ConstInterface.CS_CMD_CHANGE_FORM_COLOR;
		internal const int SET_DEFUALT_STYLE = ConstInterface.CS_CMD_SET_DEFUALT_STYLE;
		internal const int SETCSSCLASS = ConstInterface.CS_CMD_SET_CTRL_CLASS;
		internal const int SET_SELECT_OPTIONS = ConstInterface.CS_CMD_SET_OPTIONS_TO_SELECT;
		internal const int SETVALUE = ConstInterface.CS_CMD_SET_CTRL_VALUE;
		internal const int SET_CTRL_INNER_HTML = ConstInterface.CS_CMD_SET_CTRL_INNER_HTML;
		internal const int DISPLAY_ROW = ConstInterface.CS_CMD_DISPLY_ROW;
		internal const int SET_RADIO_CHECKED = ConstInterface.CS_CMD_SET_RADIO_CHECKED;
		internal const int SET_DEBUG_MODE = ConstInterface.CS_CMD_SET_DEBUG_MODE;
		internal const int SET_RADIO_FOCUS = ConstInterface.CS_CMD_SET_RADIO_FOCUS;
		internal const int WRITE_STATUS = ConstInterface.CS_CMD_WRITE_TO_STATUS;
		internal const int SET_CTRL_PICTURE = ConstInterface.CS_CMD_SET_IMG;
		internal const int SET_CURSOR = ConstInterface.CS_CMD_SET_CURSOR;
		internal const int EXEC_JS_COMMAND_CALLED_FROM_CS = ConstInterface.CS_CMD_EXEC_GENERAL_JS_CMD;
		internal const int WRITE_TO_MESSAGE_BOX = ConstInterface.CS_CMD_WRITE_TO_MESSAGEBOX;
		internal const int WRITE_TO_CONTROL = ConstInterface.CS_CMD_WRITE_TO_CTRL;
		internal const int GET_MAGIC_TABLE_IDS = ConstInterface.CS_CMD_MAGIC_TABLE_IDS;
		internal const int OPEN_URL_HELP = ConstInterface.CS_CMD_DISPLY_HELP_URL;
		internal const int DISPLAY_CONFIRM_BOX = ConstInterface.CS_CMD_DISPLY_CONFIRM_BOX;
		internal const int GET_XML = ConstInterface.CS_CMD_GET_XML;
		internal const int IS_RADIO_GROUP_CHECKED = ConstInterface.CS_CMD_IS_RADIO_CHECKED;
		internal const int SET_MIN_MAX_WIN = ConstInterface.CS_CMD_SET_MINMAX_WIN;
		internal const int GET_WIN_PROP = ConstInterface.CS_CMD_GET_WIN_PROP;
		internal const int GET_CONTROL_PROP = ConstInterface.CS_CMD_GET_CTRL_PROP;
		internal const int SET_CURSOR_IN_FIELD = ConstInterface.CS_CMD_SET_CURSOR_IN_FIELD;
		internal const int SET_CURSOR_IN_RADIO_FIELD = ConstInterface.CS_CMD_SET_CURSOR_IN_RADIO_FIELD;
		internal const int GET_CONTROL_VALUE = ConstInterface.CS_CMD_GET_CTRL_VALUE;
		internal const int GET_RADIO_FOCUSED_IDX = ConstInterface.CS_CMD_GET_RADIO_FOCUSED_IDX;
		internal const int GET_CSS_CLASS = ConstInterface.CS_CMD_GET_CTRL_CSS_CLASS;
		internal const int GET_CSS_STYLE = ConstInterface.CS_CMD_GET_CTRL_CSS_STYLE;
		internal const int GET_FORM_SIZE = ConstInterface.CS_CMD_GET_FORM_SIZE;
		internal const int IS_PARKABLE = ConstInterface.CS_CMD_IS_PARKABLE;
		internal const int OPEN_WIN = ConstInterface.CS_CMD_OPEN_WIN;
		internal const int IS_LOAD_COMPLETE = ConstInterface.CS_CMD_IS_LOAD_COMPLETE;
		internal const int INIT_NEW_WINDOW = ConstInterface.CS_CMD_INIT_NEW_WINDOW;
		internal const int IS_ISLAND_LOAD_COMPLETE = ConstInterface.CS_CMD_IS_ISLAND_LOAD_COMPLET;
		internal const int ALL_ISLAND_LOAD_COMPLETE = ConstInterface.CS_CMD_ALL_ISLANDS_LOAD_COMPLET;
		internal const int SET_NUMBER_TO_CONTROL = ConstInterface.CS_CMD_SET_NUMBER_TO_CTRL;
		internal const int OPEN_NEW_BROWSER_WINDOW = ConstInterface.CS_CMD_OPEN_NEW_BROWSER_WINDOW;
		internal const int GET_PATH_TO_FRAME = ConstInterface.CS_CMD_GET_PATH_TO_FRAME;
		internal const int OPEN_NEW_BROWSER_WINDOW_FROM_URL = ConstInterface.CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL;
		internal const int OPEN_NEW_BROWSER_WINDOW_FROM_URL_CTRL = ConstInterface.CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL_CTRL;
		internal const int FRAME_EXISTS = ConstInterface.CS_CMD_FRAME_EXISTS;
		internal const int OBTAIN_FOCUS = ConstInterface.CS_CMD_OBTAIN_FOCUS;
		internal const int GET_WIN_DATA_XML = ConstInterface.CS_CMD_GET_WIN_DATA_XML;
		internal const int PUSH_CONTROL_TO_CLICK = ConstInterface.CS_CMD_PUSH_CONTROL_TO_CLICK;
		internal const int SET_CUROSOR_NOW = ConstInterface.CS_CMD_SET_CURSOR_NOW;
		internal const int RUN_MAGIC_TIMER = ConstInterface.CS_CMD_RUN_MAGIC_TIMER;
		internal const int ABORT_URL = ConstInterface.CS_CMD_ABORT_URL;
		internal const int ABORT_HTML = ConstInterface.CS_CMD_ABORT_HTML;
		internal const int ABORT_CLOSE = ConstInterface.CS_CMD_ABORT_CLOSE;
		internal const int GET_FRAME_NAME = ConstInterface.CS_CMD_GET_FRAME_NAME;
		internal const int GET_BODY_DIRECTION = ConstInterface.CS_CMD_GET_BODY_DIRECTION;
		internal const int MARK_TEXT = ConstInterface.CS_CMD_MARKTEXT;
		internal const int MARKED_TEXT_SET = ConstInterface.CS_CMD_MARKEDTEXT_SET;
		internal const int MARKED_TEXT_GET = ConstInterface.CS_CMD_MARKEDTEXT_GET;
		internal const int CARET_POS_GET = ConstInterface.CS_CMD_CARETPOS;
		internal const int CHANGE_KEYPRESSED = ConstInterface.CS_CMD_CHANGE_KEY_PRESSED;
		internal const int REPLACE_WIN_URL = ConstInterface.CS_CMD_REPLACE_WIN_URL;
		internal const int GET_COOKIES = ConstInterface.CS_CMD_GET_COOKIES;
		internal const int CLIPBOARD = ConstInterface.CS_CMD_CLIPBOARD;
		internal const int SET_PROXY_FORM_PAGE = ConstInterface.CS_CMD_PROXY_SCREEN;
		internal const int SET_COOKIES = ConstInterface.CS_CMD_SET_COOKIES;
		internal const int OPEN_SERVER_FORM_PAGE = ConstInterface.CS_CMD_SERVER_SECURITY_SCREEN;
		private const int CURR_WND_NOT_USED = -2147483648; //means that the current window isn't used
		/// <summary>
		/// One StringBuilder per window index; in this class only clearJSqueue reads it, and it is
		/// separate from the command queues kept in DOMWnds.
		/// </summary>
		private System.Collections.ArrayList jsCommands = new System.Collections.ArrayList();//commands to execute in the main window
		private System.Collections.ArrayList jsLastCommandType = new System.Collections.ArrayList();
		/// <summary>
		/// Window number to DOMWndData, holding that window's queued commands and DOM reference.
		/// Slots are created by addWnd or setWindowsArrayElement, and
		/// setWindowsArrayElementWithNull can set a slot to null, so readers must allow null
		/// entries.
		/// </summary>
		private System.Collections.ArrayList DOMWnds = new System.Collections.ArrayList();//main window document
		/// <summary>
		/// Stays -1 until setCurrWnd or obtainFocus assigns it; most commands are sent to the
		/// DOMWndData at this index, and setCurrWnd also derives jsCmdPrefix from it.
		/// </summary>
		private int currWinNum = -1;//current window number
		private mshtml.IHTMLWindow2 browserWindow = null;//main MG window
		private bool inOpenWin = false;
		/// <summary>
		/// openWin sets 'I' before sending the open command, then 'O' after a normal open, or 'N'
		/// after a standalone open or a failure.
		/// </summary>
		private char openWinState = 'N';//N = None, I = Initializing, O = Opening
		private const string UNDEFINED = "undefined";
		private mshtml.IHTMLWindow2 errorWnd = null; //standard warning messages window
		private mshtml.IHTMLDocument2 errorDoc = null; //standard warning messages doc
		private bool helpServed = false;//enables to show help only once per some client activity
		/// <summary>
		/// Only text written while window 0 is current is kept here; displayLastStatusMsg sends it
		/// again to window 0.
		/// </summary>
		private string statusMsg = "";//last message to status
		private System.Text.StringBuilder htmlErrorList = new System.Text.StringBuilder();
		/// <summary>
		/// Starts as "window." and is replaced by setCurrWnd on each window change; evalUserObj
		/// puts it in front of the element path it builds.
		/// </summary>
		private string jsCmdPrefix = "window.";
		private double afterCloseWin = 0;
		private bool aborting = false;
		/// <summary>
		/// Hand-off between threads: callCmd on a Magic thread waits on this, executeGuiCommands
		/// signals it after storing guiResultObj, and interruptGuiCmd can break the wait.
		/// </summary>
		private WaitEvent guiResultReady = new WaitEvent();
		/// <summary>
		/// Written by executeGuiCommands on the GUI side and read by the waiting callCmd right
		/// after the signal, so each result is only valid until the next command runs.
		/// </summary>
		private object guiResultObj;
		private string HTMLcharset;
		private System.Text.StringBuilder dest = new System.Text.StringBuilder();
		/// <summary>
		/// Raised by writeToStatus; dipslayImmidiate flushes the queues only while it is raised,
		/// and displayLastStatusMsg resends the stored status and lowers it.
		/// </summary>
		private bool displayJSQueue = false;
		private long changeJSTimestamp = 0;
		/// <summary>
		/// MGData id whose pending GUI call interruptGuiCmd may break; -1 means none. isParkable
		/// sets it before its call and puts it back to -1 after.
		/// </summary>
		private int idInterruptedGuiCmd = - 1;
		/// <summary>
		/// Text gathered by clipboardAdd until clipboardWrite succeeds.
		/// </summary>
		private string clipboardData = "" ;
		/// <summary>
		/// Keyed by window number; setBodyDerection fills it during a non-standalone open and
		/// getBodyDirection returns null for a window never recorded.
		/// </summary>
		private System.Collections.Hashtable directions;
		private mshtml.IHTMLWindow2 batchStandAloneWin;
		private string batchStandAloneUrl;
		private int IsMainTopSafe = 0;
		private readonly ClientManager clientManager;
		private readonly XMLparser xmlParser;
		/// <summary>
		/// Holds non-idle timers keyed by task id; idle timers never enter it and are queued to the
		/// page instead, see startTimer.
		/// </summary>
		private TimersTable timers;
		/// <summary>
		/// Raised by setMagicEvent only while the current window is not unloading; openWin raises
		/// it for system events.
		/// </summary>
		private bool isMagicEvent;
		
		/// <summary>
		/// Takes the XML parser from the client manager, so the client manager must already provide
		/// one; the timers table is bound to the same client manager.
		/// </summary>
		protected internal GUIManager(ClientManager clientManager_)
		{			
			this.clientManager = clientManager_;
			xmlParser = clientManager.getXMLParser();
			/*directions keeps BODY direction(RTL or LTR)*/
			directions = new System.Collections.Hashtable(10);
			timers = new TimersTable(clientManager);
		}
						
		/// <summary>
		/// Must run before commands are built, because addWnd hands browserWindow to each new
		/// DOMWndData, and it clears the aborting flag so callCmd lets commands through again. It
		/// must also run off the Magic threads, since getVarValue throws there and that exception
		/// is not caught here. The charset is taken from the page variable MG_LANG_VAR_ when it
		/// holds a string, otherwise from the document, and a SystemException on either read falls
		/// back to iso-8859-1.
		/// </summary>
		protected internal virtual void  init(mshtml.IHTMLWindow2 win)
		{
			browserWindow = win;
			aborting = false;
			
			try
			{
				// getVarValue returns null when the variable cannot be read, which leads to the
				// document charset branch.
				object charsetVar = getVarValue("MG_LANG_VAR_");
				if ((charsetVar != null) && charsetVar.GetType().ToString().Equals("System.String"))
				{
					HTMLcharset = (System.String) charsetVar;
				}
				else
				{
					HTMLcharset = browserWindow.document.charset;
				}
			}
			catch (System.SystemException)
			{
				clientManager.writeQcToLog("in GUIManager.init(): the charset wasn't found");
				HTMLcharset = "iso-8859-1";
			}
		}
		
		/// <summary> set attribute value of the given element.
		/// 
		/// </summary>
		/// <param name="objectName">object name
		/// </param>
		/// <param name="attr">attribute name
		/// </param>
		/// <param name="value_Renamed">  attribute value
		/// </param>
		/// <param name="winNum">window number
		/// </param>
		protected internal virtual void  setAttr(System.String objectName, System.String attr, System.String value_Renamed, int winNum)
		{
			System.String cmd = objectName + "." + attr + "=" + value_Renamed;
			object[] args =  new object[]{cmd, false};
			callCSCommand(ConstInterface.C_CMD_EXEC, args, winNum);
		}
		
		
		/// <summary> set focus to the given element.
		/// 
		/// </summary>
		/// <param name="ctrl">  control object
		/// 
		/// </param>
		protected internal virtual void  setFocus(Control ctrl)
		{
			ctrl.getName();
			if (ctrl.getTask().isAborting() || !ctrl.isParkable())
                return;
			int saveCurr = beforeGUICommands(ctrl.getTask());
			// Read after beforeGUICommands, so this is the control's task window, not the window
			// current on entry.
			int winNum = getCurrWnd();
			try
			{
				if (ctrl.getType() != 'R')
				{
					object[] args =  new object[]{System.Int32.Parse(ctrl.getHtmlId())};
					addCSCommand(ConstInterface.C_CMD_SET_FOCUS, args, winNum);
				}
				else
				{
					object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId()), ctrl.getValue()};
					addCSCommand(ConstInterface.C_CMD_SET_FOCUS_RB, args, winNum);
				}
				clientManager.setLastFocusedCtrl(ctrl);
			}
			finally
			{
				afterGUICommands(saveCurr);
			}
		}
		
		/// <summary>
		/// Acts only when server access is on, and always targets window 0; with a session count of
		/// 7 it runs document.all.MG_SERVER_ACCESS=7.
		/// </summary>
		protected internal virtual void  writeServerAccess()
		{
			if (clientManager.isServerAccess())
			{
				setAttr("document.all", "MG_SERVER_ACCESS", clientManager.getServer().getSessionCount().ToString(), 0);
			}
		}
		
		
		/// <summary> Add a commands collection to the queue of the given window.
		/// 
		/// 
		/// </summary>
		/// <param name="cmds">  commands to add
		/// 
		/// </param>
		protected internal void  addCommands(GUICmdsCollection cmds, int numWnd)
		{
			MGData mgd = clientManager.getMgDataTab().getMGData(numWnd);
			if (mgd == null || mgd.unloadState() != 'N' || mgd.isAborting())
				return;
			if (cmds.getSize() <= 0)
			{
				clientManager.writeErrorToLog("in guiManager.addCommands(): null or empty commands");
				return ;
			}
			if (DOMWnds.Count <= numWnd)
				addWnd(numWnd);
			DOMWndData dw = (DOMWndData) DOMWnds[numWnd];
			dw.addCollection(cmds);
		}
		//should be used outside of GUI only - during the initialization of controls
		
		/// <summary> Add a command to the queue of the given window.
		/// 
		/// 
		/// </summary>
		/// <param name="cmd">command to add
		/// 
		/// </param>
		protected internal void  addCSCommand(int cmd, object[] args, int numWnd)
		{
			MGData mgd = clientManager.getMgDataTab().getMGData(numWnd);
			if (mgd == null || mgd.unloadState() != 'N' || mgd.isAborting())
				return;
			if (cmd < 0)
			{
				clientManager.writeErrorToLog("in guiManager.addCSCommand(): null or empty command");
				return ;
			}
			if (DOMWnds.Count <= numWnd)
				addWnd(numWnd);
			DOMWndData dw = (DOMWndData) DOMWnds[numWnd];
			dw.addCSCommand(cmd, args);
		}
		
		
		
		/// <summary> Get all commands in JavaScript Queue and execute.
		/// 
		/// 
		/// </summary>
		protected internal virtual void  execJSqueue()
		{
			MGData mgd;
			DOMWndData dw = null;
			for (int i = 0;i < DOMWnds.Count;i++)
			{
				mgd = clientManager.getMgDataTab().getMGData(i);
				dw = (DOMWndData) DOMWnds[i];
				if (dw != null)
				{
					if (mgd == null || (!mgd.isAborting() && (mgd.unloadState() == 'N')))
								dw.execute();
				}
			}
		}
		
		
		/// <summary> Print objects to the Console.
		/// 
		/// 
		/// </summary>
		/// <param name="str">  string to output
		/// 
		/// </param>
		private void print2Console(System.String str)
		{
			System.Collections.ArrayList l = XMLparser.getTokens(str, "" + ';');
			for (int i = 0; i < l.Count; i++)
			{
				clientManager.writeQcToLog(l[i].ToString());
			}
		}
		
		
		/// <summary> clear JavaScript Queue.
		/// 
		/// 
		/// </summary>
		/// <param name="winNum">
		/// 
		/// </param>
		protected internal virtual void  clearJSqueue(int winNum)
		{
			if (winNum < jsCommands.Count)
			{
				System.Text.StringBuilder sb = (System.Text.StringBuilder) jsCommands[winNum];
				sb.Length = 0;
			}
		}
		
		/// <summary> Setting Text in Status.
		/// 
		/// 
		/// </summary>
		/// <param name="msgId">  Message ID
		/// 
		/// </param>
		protected internal virtual void  writeToStatus(int msgId)
		{
			System.String msg = clientManager.getMessageString(msgId);
			this.writeToStatus(msg);
		}
		
		/// <summary> Setting Text in Status.
		/// 
		/// 
		/// </summary>
		/// <param name="msg">  string contains Message
		/// 
		/// </param>
		protected internal virtual void  writeToStatus(System.String msg)
		{
			int winNum = getCurrWnd();
			if (winNum == 0)
				statusMsg = msg;
			object[] args = new object[]{msg};
			addCSCommand(ConstInterface.C_CMD_STATUS, args, winNum);
			displayJSQueue = true;
		}

		/// <summary>
		/// Flushes the queues first when a status write is pending, so earlier screen changes reach
		/// the page before the message box is called synchronously in the current window.
		/// </summary>
		protected internal virtual void  writeToMessageBox(System.String msg)
		{
			dipslayImmidiate();
			object[] args = new object[]{msg};
			callCSCommand(ConstInterface.C_CMD_MSG_BOX, args, getCurrWnd());
		}

		/// <summary> Setting a value to a control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">     Control object
		/// </param>
		/// <param name="value_Renamed">    string contains a value
		/// 
		/// </param>
		protected internal virtual void  setCtrlVal(Control ctrl, System.String value_Renamed)
		{
			int saveCurr = beforeGUICommands(ctrl.getTask());
			try
			{
				object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId()), value_Renamed};
				callCSCommand(ConstInterface.C_CMD_SET_COMBO, args, getCurrWnd());
			}
			finally
			{
				afterGUICommands(saveCurr);
			}
		}
		
		
		/// <summary> convert combo field with the given Lat number.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual void  setNumToCtrl(Control ctrl)
		{
			object[] args = new object[3];
			int[] lats = null;
			args[1] = ctrl.getType();
			args[2] = false;
			if (ctrl.getType() == 'M' || ctrl.getType() == 'O' ||  (ctrl.getType() == 'A' && ctrl.checkProp(216, true)))
			{
				if (ctrl.isRepeatable())
				{
					lats = new int[ctrl.getForm().getTableSize()];
					for (int i = 0; i < lats.Length; i++)
					{
						lats[i] = System.Int32.Parse(ctrl.getHtmlId(i));
					}
				}
				else
				{
					lats = new int[1];
					lats[0] = System.Int32.Parse(ctrl.getHtmlId());
					if (ctrl.getType() == 'A' &&  ctrl.checkProp(216, true))
					{
						args[2] = true;
					}
				}
				args[0] = lats;
				addCSCommand(ConstInterface.C_CMD_SET_OPTIONS, args, getCurrWnd());
			}
		}
		
		/// <summary> set beep.
		/// 
		/// </summary>
		protected internal virtual void  beep()
		{
			// Writes the ASCII bell character to standard output; nothing is sent to the browser.
			System.Console.Out.Write("\x0007");
		}
		
		/// <summary> Last Radio in Group Checked.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// </param>
		/// <param name="val">    string contains a value
		/// 
		/// </param>
		protected internal virtual void  setRadioChecked(Control ctrl, System.String val)
		{
			
			object[] args = new object[2];
			args[0] = System.Int32.Parse(ctrl.getHtmlId());
			args[1] = val;
			addCSCommand(ConstInterface.C_CMD_SET_RADIO, args, getCurrWnd());
		}
		
		/// <summary> Selecting a Table Row.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual void  selectRow(Control ctrl)
		{
			int numWnd = getCurrWnd();
			object[] args = new object[2];
			args[0] = System.Int32.Parse(ctrl.getHtmlId());
			args[1] = false;
			addCSCommand(ConstInterface.C_CMD_SELECT_ROW, args, numWnd);
		}
		
		/// <summary> Make a TableId String.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrlNameList">
		/// </param>
		/// <param name="tableNameList">
		/// 
		/// </param>
		protected internal virtual System.String getTableIDs(System.Collections.ArrayList ctrlNameList, System.String tableNameList)
		{
			System.Text.StringBuilder ctrlList = new System.Text.StringBuilder();
			
			int nmbCtrls = ctrlNameList.Count;
			if (nmbCtrls == 0)
			{
				ctrlList.Append(ConstInterface.NAMES_SEPARATOR + ConstInterface.NAMES_SEPARATOR);
			}
			else
			{
				for (int i = 0; i < nmbCtrls; i++)
				{
					ctrlList.Append(ConstInterface.NAMES_SEPARATOR + (System.String) (ctrlNameList[i]));
				}
				ctrlList.Append(ConstInterface.NAMES_SEPARATOR);
			}
			
			object[] args = new object[3];
			args[0] = ctrlList.ToString();
			args[1] = tableNameList;
			args[2] = getCurrWnd();
			
			object x = callCSCommand(ConstInterface.C_CMD_GET_ID, args, getCurrWnd());
			
			System.String result = (x == null)?null:((System.String) x);
			return result;
		}
		
		
		/// <summary> Displaying and Not Displaying a Row.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// </param>
		/// <param name="val">    a boolean value is got
		/// 
		/// </param>
		protected internal virtual void  displayRow(Control ctrl, bool val)
		{
			object[] args = new object[2];
			args[0] = System.Int32.Parse(ctrl.getHtmlId());
			args[1] = val;
			addCSCommand(ConstInterface.C_CMD_SET_DISP_ROW, args, getCurrWnd());
		}
		
		
		/// <summary> Open a browser window and wait for the server's reply
		/// 
		/// 
		/// </summary>
		/// <param name="openerNum">  number of the opening window
		/// </param>
		/// <param name="frame">     string contains name of a frame
		/// </param>
		/// <param name="mgdNum">    Window Number
		/// 
		/// </param>
		protected internal string openWin(int openerNum, int mgdNum, System.String frame, System.String winName, bool isParentModal, Command openUrlCmd, bool standAlone, bool byBatch)
		{
			EventsManager em = clientManager.getEventsManager();
			// This array is reused for every REPLY_OPEN_WIN call and then passed to
			// loadDataIslands; args[1] is a timeout flag that the polling loop raises and clears.
			object[] args = new object[]{mgdNum, false, openerNum, clientManager.getMessageString(ConstInterface.MG_MSG_LOADING), standAlone};
			
			System.String xml = null;
			System.String reqID = null;
			int mgdRecoveryTime = clientManager.getEnvironment().getBCRecoveryTime();
			int intervalTimeMillis = 0;
			bool bcRecovery = mgdRecoveryTime > 0;
			
			long startTime = 0;
			Server mgSrv = clientManager.getServer();
			System.String srvResponse = null;
			bool complete = false;
			// With a recovery time configured, the poll interval is at least 20 (5 becomes 20, 45
			// stays 45) and is written back for the length of the open, and startTime becomes a
			// request id from the server that is sent to the page and used in pings. Without
			// recovery the interval is 20 and startTime stays 0.
			if (bcRecovery)
			{
				intervalTimeMillis = System.Math.Max(20, mgdRecoveryTime);
				clientManager.getEnvironment().setBCRecoveryTime(intervalTimeMillis);
				startTime = mgSrv.generateReqId();
			}
			else
			{
				intervalTimeMillis = 20;
			}
			if (standAlone)
			{
				System.Text.StringBuilder actBody = new System.Text.StringBuilder();
				openUrlCmd.buildXML(actBody, true);
				reqID = actBody.ToString();
			}
			else
			{
				reqID = clientManager.buildXML(null);
			}
			// The request is URL-encoded from its UTF-8 bytes, apostrophes become %27, and then
			// every % becomes @; a '<' first encodes to %3c and ends as @3c.
			byte[] encodedReqID = System.Text.Encoding.UTF8.GetBytes(reqID);
			System.String requestEncoded = System.Web.HttpUtility.UrlEncode(encodedReqID);
			requestEncoded = xmlParser.searchAndReplace(requestEncoded, new System.String[]{"'"}, new System.String[]{"%27"});
			requestEncoded = xmlParser.searchAndReplace(requestEncoded, new System.String[]{"%"}, new System.String[]{"@"});
			object[] argsEx = new object[]{openerNum, mgdNum, frame, winName, mgSrv.getServerURL(), clientManager.getEnvironment().getSystem(), em.getContextId(), (System.Int32) clientManager.getServer().getSessionCount(), requestEncoded, standAlone, byBatch, startTime, intervalTimeMillis};
			clientManager.writeQcToLog("\nMESSAGE TO SERVER: (size = " + requestEncoded.Length + ")\n" + reqID);
			setOpenWinState('I');
			try
			{
				// The open command goes to the opener's window; from here on a JSException lowers
				// end-of-work and sets state 'N' before it propagates.
				callCSCommand(ConstInterface.C_CMD_OPEN_WIN, argsEx, openerNum);
				
				// A millisecond clock reading of which only differences are used. The interval is
				// then multiplied by 1000, so the default 20 becomes a 20000 ms timeout.
				long startTimeMillis = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
				intervalTimeMillis *= 1000;
				if (standAlone)
				{
					xml = "1";
				}
				else
				{
					// End-of-work stays raised while the reply is awaited and is lowered once the
					// wait ends normally.
					clientManager.getEventsManager().setEndOfWork(true);
					xml = (System.String) callCSCommand(ConstInterface.C_CMD_REPLY_OPEN_WIN, args, openerNum);
				}
				// Polls every 20 ms (a TimeSpan of 200000 ticks) until the reply is no longer "0";
				// a standalone open never enters.
				for (; !standAlone && xml.Equals("0"); )
				{
					try
					{
						System.Threading.Thread.Sleep(new System.TimeSpan((System.Int64) 10000 * (20)));
					}
					catch (System.Threading.ThreadInterruptedException)
					{
					}
					long nowTime = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
					// Once the interval passes without a reply: with recovery the server is pinged
					// about request startTime, without it args[1] is raised for the next
					// REPLY_OPEN_WIN call.
					if (nowTime - startTimeMillis > intervalTimeMillis)
					{
						if (bcRecovery)
						{
							// If a download was already started on an earlier timeout, a second
							// timeout gives up with "-1".
							if (complete)
							{
								xml = "-1";
								break;
							}

							srvResponse = mgSrv.pingSrvr(null, startTime);
							// An in-process answer only restarts the timer, and the loop goes back
							// to its condition with the reply still "0".
							if (srvResponse.Equals("<!--REQ_IN_PROCESS-->"))
							{
								startTimeMillis = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
								continue;//while
							}
							// A completed request is fetched by a download command with the
							// request id, e.g. id 42 gives the server URL plus
							// ?REQID=42&REQSTATUS=1, and the timer restarts to wait for that
							// download.
							if (srvResponse.StartsWith("<!--REQ_COMPLETE-->"))
							{
								object[] downloadArgs = new object[]{mgdNum, mgSrv.getServerURL() + "?REQID=" + startTime + '&' + "REQSTATUS=1"};
								callCSCommand(ConstInterface.C_CMD_DOWNLOAD, downloadArgs, openerNum);
								startTimeMillis = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
								complete = true;
								continue;//while
							}
							// The "-3" prefix is stripped again below, so the caller receives
							// <!--REQ_NOT_RECIEVED--> and openWin(Task...) can retry the open.
							if (srvResponse.Equals("<!--REQ_NOT_RECIEVED-->"))
							{//REQ_NOT_RECIEVED
								xml = "-3" + srvResponse;
								break;//while
							}
							// Any other ping answer falls through to one more poll below.
							if (srvResponse.Equals("EXCEPTION"))
							{
								xml = "-1";
								break;//while
							}
						}
						else
							args[1] = true;
					}
					// A raised args[1] travels with this call and is then cleared and the timer
					// restarted, so the flag reaches the GUI once per timeout.
					xml = (System.String) callCSCommand(ConstInterface.C_CMD_REPLY_OPEN_WIN, args, openerNum);
					if ((bool) args[1])
					{
						args[1] = false;
						startTimeMillis = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
					}
				}
				
				// Puts back the recovery time that was raised to the minimum interval above.
				if (bcRecovery)
					clientManager.getEnvironment().setBCRecoveryTime(mgdRecoveryTime);
				// Data islands are awaited only after a successful non-standalone reply;
				// loadDataIslands shares args and may throw JSException, which is handled by the
				// catch below.
				if (xml.StartsWith("1") && !standAlone)
				{
					loadDataIslands(args);
				}
				if (!standAlone)
				{
					clientManager.getEventsManager().setEndOfWork(false);
					setOpenWinState('O');
				}
				else
				{
					setOpenWinState('N');
				}
			}
			catch (JSException)
			{
				clientManager.getEventsManager().setEndOfWork(false);
				setOpenWinState('N');
				throw;
			}
			
			// These checks run after the try. "-3<!--REQ_NOT_RECIEVED-->" returns
			// "<!--REQ_NOT_RECIEVED-->".
			if (xml.StartsWith("-3"))
			{
				return xml.Substring(2);
			}
			if (xml.StartsWith("-2"))
			{
				clientManager.getEventsManager().setEndOfWork(false);
				setOpenWinState('N');
				throw new JSException("Recovering slow window upload.");
			}
			if (xml.StartsWith("-4"))
			{
				return "";
			}
			
			// Only replies that get past the "-3", "-2" and "-4" checks raise the session count,
			// standalone opens included.
			clientManager.getServer().incrementSessionCount();
			if (!standAlone)
			{
				// Records the new window's body direction before any data is loaded into it.
				setBodyDerection(mgdNum);
				// A longer "-1" reply has its first three characters dropped, is unscrambled when
				// scrambling is on, and is loaded into the current window's data; every task is
				// then redrawn, with the current window saved and restored around the redraws.
				if (xml.StartsWith("-1"))
				{
					if (xml.Equals("-1"))
						return "";
					System.String pureXml = xml.Substring(3);
					if (clientManager.isScrambled())
					{
						pureXml = clientManager.getXMLParser().unScramble(pureXml);
					}
					clientManager.initData(pureXml, getCurrWnd(), true, true, null, null);
					int saveWin = getCurrWnd();
					try
					{
						MGDataTable mgdtab = clientManager.getMgDataTab();
						mgdtab.startTasksIteration();
						Task nxtTask;
						while ((nxtTask = mgdtab.getNextTask()) != null)
						{
							nxtTask.refreshDisplay(false);
						}
					}
					finally
					{
						setCurrWnd(saveWin);
					}
					return "";
				}
				/*reply relevant for modal window only*/
				object[] argsBody = new object[]{(isParentModal)?true:false, mgdNum, openerNum};
				// The parent-modal flag and both window numbers go with the request; the string
				// result, which may be null, is logged when present and returned.
				srvResponse = (System.String) callCSCommand(ConstInterface.C_CMD_GET_DATA_FOR_MODAL_WIN, argsBody, openerNum);
				
				if (srvResponse != null)
				{
					clientManager.writeQcToLog("\nREPLY FROM SERVER: (size = " + srvResponse.Length + ")\n" + srvResponse);
				}
				
				return srvResponse;
			}
			return "";
		}
		
		/// <summary>
		/// Polls WAIT_READY in the current window every 20 ms while it answers "0". argsReady is
		/// openWin's args array, so argsReady[1] is the same timeout flag: after 20000 ms without
		/// readiness it is raised for one call, then cleared and the timer restarted. A final
		/// answer starting with "-2" throws JSException, which openWin turns into state 'N' before
		/// rethrowing.
		/// </summary>
		private void  loadDataIslands(object[] argsReady)
		{
			argsReady[1] = false;
			long lnow;
			long firstStep;
			lnow = firstStep = ((System.DateTime.Now.Ticks - 621355968000000000)/ TimeSpan.TicksPerMillisecond);

			System.String ready =  (System.String) callCSCommand(ConstInterface.C_CMD_WAIT_READY, argsReady, getCurrWnd());
			while (ready.Equals("0"))
			{
				try
				{
					System.Threading.Thread.Sleep(new System.TimeSpan((System.Int64) 10000 * (20)));
				}
				catch (System.Threading.ThreadInterruptedException)
				{
				}

				long nowTime = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
				if (nowTime - lnow> 20000)
				{
					argsReady[1] = true;
				}
				
				ready = (System.String) callCSCommand(ConstInterface.C_CMD_WAIT_READY, argsReady, getCurrWnd());
				
				if ((bool) argsReady[1])
				{
					argsReady[1] = false;
					lnow = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
				}
			}
			if (ready.StartsWith("-2"))
				throw new JSException("Content loading was aborted. Trying to recover.");
		}
		
		/// <summary> Open a Browser window.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual void  openNewBrowserWindowURLctrl(Control ctrl)
		{
			object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId()), getCurrWnd()};
			addCSCommand(ConstInterface.C_CMD_OPEN_NEW_WIN_URL_CTRL, args, getCurrWnd());
		}
		
		
		/// <summary> Open a Browser window with a given URL
		/// 
		/// 
		/// </summary>
		/// <param name="url">      string contains URL
		/// </param>
		/// <param name="t_frame">     string contains name of a frame
		/// </param>
		/// <param name="winNum">    Window Number
		/// 
		/// </param>
		protected internal virtual void  openNewBrowserWindowURL(System.String url, System.String t_frame, int winNum)
		{
			object[] args = new object[]{url, t_frame, winNum};
			addCSCommand(ConstInterface.C_CMD_OPEN_NEW_WIN_URL, args, getCurrWnd());
		}
		
		
		/// <summary> Show Help file.
		/// 
		/// 
		/// </summary>
		/// <param name="url">  URL for help content
		/// 
		/// </param>
		protected internal virtual void  showHelp(System.String url)
		{
			object[] args = new object[]{url};
			if (url == null || url.Length == 0)
				return ;
			callCSCommand(ConstInterface.C_CMD_OPEN_NEW_WIN, args, currWinNum);
			setHelpServed();
		}
		
		protected internal virtual void  setHelpServed()
		{
			helpServed = true;
		}
		
		protected internal bool getHelpServed()
		{
			return helpServed;
		}
		
		protected internal void resetHelpServed()
		{
			this.helpServed = false;
		}
		
		/// <summary> Enable or Disable Magic Help
		/// 
		/// 
		/// </summary>
		/// <param name="value_Renamed">  ('Y'/'N') string
		/// 
		/// </param>
		protected internal virtual void  setDisplayMagicHelp(System.String value_Renamed)
		{
			setAttr("window", "displayMagicHelp", value_Renamed, getCurrWnd());
		}
		
		/// <summary> save the focused control without any relevant message.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrlName">  focused control name
		/// 
		/// </param>
		protected internal virtual void  saveControlToClick(System.String ctrlName, System.String ctrlNumber, System.String tskId, int winNum)
		{
			object[] args = new object[]{ctrlName, ctrlNumber, tskId, winNum};
			callCSCommand(ConstInterface.C_CMD_SAVE_CTRL, args, getCurrWnd());
		}
		
		
		/// <summary> Set value to the current Window Number.
		/// 
		/// 
		/// </summary>
		/// <param name="newWinNum">  Window Number
		/// 
		/// </param>
		protected internal virtual void  setCurrWnd(int newWinNum)
		{
			if (currWinNum != newWinNum)
			{
				object[] args = new object[]{newWinNum};
				currWinNum = newWinNum;
				callCSCommand(ConstInterface.C_CMD_SET_CURR_WIN_NUM, args, getCurrWnd());
				jsCmdPrefix = "window.mainWnd.windowsArray[" + currWinNum + "].";
			}
		}
		
		/// <summary>
		/// Runs one command at once and returns the GUI's result, unlike addCSCommand which only
		/// queues. A fresh GUICommands holding the single command is passed with the window's
		/// DOMWndData to callCmd, which either executes it here or hands it to the GUI thread. The
		/// window slot is created when missing. Null comes back when callCmd filters the command
		/// during an abort or its execution throws.
		/// </summary>
		protected internal object callCSCommand(int cmd, object[] args, int cuurWin)
		{
			if (DOMWnds.Count <= cuurWin)
				addWnd(cuurWin);
			GUICommands cmds = new GUICommands(this);
			cmds.addCsCommand(cmd, args);
			return callCmd("c#Command", new System.Object[]{cmds, (DOMWndData) DOMWnds[cuurWin]}, cuurWin);
		}
		
		protected internal virtual int getCurrWnd()
		{
			return currWinNum;
		}
		
		private System.String getPrefix()
		{
			return this.jsCmdPrefix;
		}
		
		
		/// <summary> Get value of the variable declared in JavaScript.
		/// 
		/// 
		/// </summary>
		/// <param name="varName">  variable name
		/// 
		/// </param>
		protected internal virtual System.Object getVarValue(System.String varName)
		{
			if (ClientManager.isMagicThread())
			{
				throw new System.ApplicationException("in guiManager.getVarValue(): method should be called by the main thread only!");
			}
			try
			{
				return browserWindow.GetType().InvokeMember(varName, System.Reflection.BindingFlags.GetProperty, null, browserWindow, new System.Object[0]);
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// Zero or negative seconds are ignored. Idle timers are queued to the page with the
		/// seconds, the flag and the current window; other timers go into the timers table keyed by
		/// task id, where removeTimers, timerEventsPending and executeTimers work on them.
		/// </summary>
		protected internal virtual void  startTimer(int seconds, bool isIdleTimer, Task task)
		{
			if (seconds <= 0)
				return ;
			if (isIdleTimer)
			{
				int currWin = getCurrWnd();
				object[] args = new object[3];
				args[0] = seconds;
				args[1] = isIdleTimer;
				args[2] = currWin;
				addCSCommand(ConstInterface.C_CMD_START_TIMER, args, currWin);
			}
			else
			{
				timers.add(seconds, task.getTaskId());
			}
		}
		
		protected internal virtual void  removeTimers(Task task)
		{
			timers.removeByTaskId(task.getTaskId());
		}
		
		protected internal bool timerEventsPending()
		{
			return timers.willExecute();
		}
		
		protected internal void  executeTimers()
		{
			timers.execute();
		}
		
		/// <summary>
		/// Once set, callCmd drops every command except cookie get and set, the proxy screen and
		/// the server security screen; init clears it.
		/// </summary>
		protected internal virtual void  setAborting()
		{
			aborting = true;
		}
		
		protected internal virtual bool isAborting()
		{
			return aborting;
		}
		
		
		/// <summary> Doing a Abort.
		/// 
		/// 
		/// </summary>
		/// <param name="str">  String
		/// </param>
		/// <param name="isURL">   boolean value
		/// 
		/// </param>
		protected internal virtual void  abort(System.String str, bool isURL, bool isReversibleExit, System.String frame)
		{
			JSeventDetails evDet = clientManager.getMouseDownJsed();
			bool hasHelpCtrl = evDet != null && evDet.ctrl.getType() == 'H';
			
			if (isURL)
			{
				object[] args = new object[]{str, getCurrWnd(), isReversibleExit, frame, hasHelpCtrl};
				callCSCommand(ConstInterface.C_CMD_DO_ABORT, args, getCurrWnd());
			}
			else
			{
				object[] args = new object[]{str, getCurrWnd(), frame};
				callCSCommand(ConstInterface.C_CMD_DO_ABORT_WND, args, getCurrWnd());
			}
		}
		
		/// <summary>
		/// Asks the GUI to abort the current window without closing it. True only when the GUI
		/// returns the boolean true, so a null result from a filtered or failed call counts as
		/// false.
		/// </summary>
		protected internal virtual bool abort()
		{
			object[] args = new object[] { getCurrWnd() };
			object ret = callCSCommand(ConstInterface.C_CMD_DO_ABORT_WND_NOT_CLOSE, args, getCurrWnd());

			return ret is bool && (bool)ret == true;
		}
		
        /// <summary> Determining whether a specified frame exists.
		/// 
		/// 
		/// </summary>
		/// <param name="frameName">  string contains name of frame
		/// 
		/// </param>
		protected internal virtual bool frameExists(System.String frameName)
		{
			object[] args = new object[]{frameName};
			if (frameName != null && frameName.Equals("_top"))
				return true;//Bug 676585
			bool ret = (bool) callCSCommand(ConstInterface.C_CMD_FRAME_EXISTS, args, getCurrWnd());
			return ret;
		}
		
		/// <summary> Getting the path to a specified frame.
		/// 
		/// 
		/// </summary>
		/// <param name="frameName">  string contains name of frame
		/// 
		/// </param>
		protected internal virtual System.String getPathToFrame(System.String frameName)
		{
			object[] args = new object[]{frameName};
			if (frameName != null && frameName.Equals("_top"))
				return "";//Bug 676585
			System.String ret = (System.String) callCSCommand(ConstInterface.C_CMD_PATH_TO_FRAME, args, getCurrWnd());
			return ret;
		}
		
		/// <summary> Displaying a Confirm message.
		/// 
		/// 
		/// </summary>
		/// <param name="msgId">  id of the Confirm message
		/// 
		/// </param>
		protected internal virtual bool confirm(int msgId)
		{
			bool val;
			
			System.String confirm_Renamed = clientManager.getMessageString(msgId);
			
			object[] args = new object[]{confirm_Renamed};
			val = (bool) callCSCommand(ConstInterface.C_CMD_CONFIRM, args, getCurrWnd());
			
			return val;
		}
		
		/// <summary> GetXML.
		/// 
		/// 
		/// </summary>
		protected internal virtual System.String getXML()
		{
			System.String xml = (System.String) callCSCommand(ConstInterface.C_CMD_GET_XML, null, getCurrWnd());
			if (!clientManager.isScrambled() && !xml.Trim().StartsWith(ConstInterface.TAG_OPEN))
			{
				clientManager.setScramble();
			}
			if (clientManager.isScrambled())
			{
				xml = clientManager.getXMLParser().unScramble(xml);
			}
			
			return xml;
		}
		
		/// <summary>
		/// True only for an in-range, non-null entry whose window reference is set.
		/// </summary>
		protected internal virtual bool magicWindowExists(int numWnd)
		{
			return DOMWnds != null && DOMWnds.Count > numWnd && DOMWnds[numWnd] != null && ((DOMWndData) DOMWnds[numWnd]).getWinRef() != null;
		}
		
		/// <summary>
		/// Marks the window's data as loaded; out-of-range or null slots are ignored. openWin calls
		/// it right after loading a new window's data.
		/// </summary>
		protected internal virtual void  freeWindow(int numWnd)
		{
			if (DOMWnds.Count > numWnd)
			{
				DOMWndData d = (DOMWndData) DOMWnds[numWnd];
				if (d != null)
					d.setIsLoaded(true);
			}
		}
		
		/// <summary> Set ReadOnly Feature to a Control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// 
		/// </param>
		protected internal virtual void  setReadOnlyControl(Control ctrl, bool isReadOnly)
		{
			if (ctrl.getType() == 'T')
			{
				object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId()), "readonly", isReadOnly};
				addCSCommand(ConstInterface.C_CMD_SET_ATTR, args, getCurrWnd());
			}
		}
		
		/// <summary> Set the URL of Image.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// </param>
		/// <param name="url">    URL
		/// 
		/// </param>
		protected internal virtual void  setImage(Control ctrl, System.String url)
		{
			if (url == null)
				url = "";
			object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId()), url};
			addCSCommand(ConstInterface.C_CMD_SET_IMG, args, getCurrWnd());
		}
		
		/// <summary> Determining whether a radio group is checked.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual bool isRadioGroupChecked(Control ctrl)
		{
			bool ret;
			
			object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId())};
			if (ctrl.getType() != 'R')
				return false;
			ret = (bool) callCSCommand(ConstInterface.C_CMD_IS_RADIO, args, getCurrWnd());
			
			return ret;
		}
		
		
		/// <summary> Resizing the Browser Window.
		/// 
		/// 
		/// </summary>
		/// <param name="Opt">  1 for max and 0 for unmax
		/// 
		/// </param>
		protected internal virtual bool main_set_mdi_size(int Opt)
		{
			object[] args = new object[]{Opt};
			/*Window handle returned in case of MDI mode.
			* 0 returned in SDI, that means nothing was maxmized, do the default then.
			* If not zero - further checks are needed.*/
			callCSCommand(ConstInterface.C_CMD_MAIN_SET_MDI_SIZE, args, getCurrWnd());
			
			return true;
		}
		
		/// <summary> Setting the Mouse Curser Shape.
		/// 
		/// 
		/// </summary>
		/// <param name="Shape">  
		/// 
		/// </param>
		protected internal virtual void  gui_win_mouse_set(System.String Shape)
		{
			object[] args = new object[]{Shape};
			addCSCommand(ConstInterface.C_CMD_MOUSE_SET, args, getCurrWnd());
		}
		
		
		/// <summary> Getting the Window Properties.
		/// 
		/// 
		/// </summary>
		/// <param name="numWnd">  Window Number
		/// </param>
		/// <param name="prop">    property ('W' or 'C')
		/// 
		/// </param>
		protected internal virtual int win_prop_get(int numWnd, char prop)
		{
			object[] args = new object[]{"" + prop};
			return (int) callCSCommand(ConstInterface.C_CMD_GET_WIN_DIMENSION, args, numWnd);
		}
		
		/// <summary>
		/// Takes the named control through getctrlHtmlIdByName, or the task's last parked control
		/// when no name is given. Only the four position and selection opcodes reach the GUI, and
		/// only when an id was found; every other case returns 0. The call runs in the task's
		/// window.
		/// </summary>
		protected internal virtual int win_ctrl_get_focused_data(Task task, int OpCode, System.String CtrlName)
		{
			int v = 0;

			int htmlId = -1;
			Control ctrl;
			object[] args = new object[2];
			int winNum = task.getWinNum();
			if (CtrlName == null || CtrlName.Length == 0)
			{
				ctrl = task.getLastParkedCtrl();
				if (ctrl != null)
					htmlId = System.Int32.Parse(ctrl.getHtmlId());
			}
			else
			{
				htmlId = getctrlHtmlIdByName(task.getForm(), CtrlName);
			}
			if (OpCode == ConstInterface.C_CMD_RELATIVE_COL || OpCode == ConstInterface.C_CMD_RELTIVE_LINE || OpCode == ConstInterface.C_CMD_GET_CURSOR_POS || OpCode == ConstInterface.C_CMD_GET_SLCT_SIZE)
			{
				if (htmlId != - 1)
				{
					args[0] = htmlId;
					args[1] = OpCode;
					v = (int) callCSCommand(ConstInterface.C_CMD_WIN_CTRL_GET_FOCUSED, args, winNum);
				}
			}
			return v;
		}
		
		/// <summary>
		/// A non-repeatable control found under the full name gives its id directly. Otherwise the
		/// text after the last underscore is read as a row index, so "grid_3" looks up "grid" and
		/// returns getHtmlId(3). With no underscore, or a suffix that is not a number, the index is
		/// 0 and the full name is looked up again, so "first_name" stays "first_name". -1 comes
		/// back for a null form or a name that matches no control.
		/// </summary>
		protected internal int getctrlHtmlIdByName(Form form, System.String ctrlName)
		{
			int index = - 1;
			Control control = null;
			int lastUnderscore = ctrlName.LastIndexOf("" + '_');
			int htmlId = - 1;
			if (form != null)
			{
				control = form.getCtrl(ctrlName);
				if (control != null && !control.isRepeatable())
				{
					htmlId = System.Int32.Parse(control.getHtmlId());
				}
				else if (control == null || control.isRepeatable())
				{
					if (lastUnderscore != - 1)
					{
						try
						{
							index = System.Int32.Parse((ctrlName.Substring(lastUnderscore + 1)));
							ctrlName = ctrlName.Substring(0, (lastUnderscore) - (0));
						}
						catch (System.FormatException)
						{
							index = 0;
						}
					}
					else
					{
						index = 0;
					}
					control = form.getCtrl(ctrlName);
					if (control != null)
					{
						htmlId = System.Int32.Parse(control.getHtmlId(index));
					}
				}
			}
			return htmlId;
		}
		
		/// <summary>
		/// Raising the flag is ignored while the current window is unloading; lowering always takes
		/// effect.
		/// </summary>
		protected internal virtual void  setMagicEvent(bool Val)
		{
			if (Val)
			{
				if (clientManager.getMgDataTab().getMGData(getCurrWnd()).unloadState() == 'N')
				{
					isMagicEvent = true;
				}
			}
			else
				isMagicEvent = false;
		}
		
		protected internal bool getMagicEvent()
		{
			return isMagicEvent;
		}

		/// <summary>
		/// The unload check uses the current window, while the command runs in winNum.
		/// </summary>
		protected internal virtual void changeKeyPressed(int winNum, System.String ctrlId, System.String keyCode)
		{
			object[] args = new object[2];
			args[0] = System.Int32.Parse(ctrlId);
			args[1] = keyCode;
			if (clientManager.getMgDataTab().getMGData(getCurrWnd()).unloadState() == 'N')
				callCSCommand(ConstInterface.C_CMD_CHANGE_KEY_PRESSED, args, winNum);
		}
		
		
		/// <summary> Occur on window focus. Setting the current window number.
		/// 
		/// 
		/// </summary>
		/// <param name="newWnd">  new window number
		/// 
		/// </param>
		protected internal virtual void  obtainFocus(int newWnd, bool preventFocus)
		{
			object[] args = new object[] { newWnd, preventFocus};
			currWinNum = (int)callCSCommand(ConstInterface.C_CMD_OBTAIN_FOCUS, args, getCurrWnd());
		}
		
		/// <summary> move In Field.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">       Control object
		/// </param>
		/// <param name="direction">  type of direction
		/// 
		/// </param>
		protected internal virtual bool  moveInField(Control ctrl, char direction)
		{
			object[] args;
			char ctrltype = ctrl.getType();
			if (ctrltype == 'S')
			{
				return true;//because it is statement
			}
			
			Task task = ctrl.getTask();
			if (task.getMGData().unloadState() != 'N')
			{
				return true;//because it has aborted
			}
			int saveWin = beforeGUICommands(task);
			object result;
			bool ret = true;
			try
			{
				if (ctrltype != 'R')
				{
					args = new object[] { System.Int32.Parse(ctrl.getHtmlId()), "" + direction };
					result = callCSCommand(ConstInterface.C_CMD_MOVE_IFIELD, args, getCurrWnd());
				}
				else
				{
					args = new object[] { System.Int32.Parse(ctrl.getHtmlId())};
					result = callCSCommand(ConstInterface.C_CMD_MOVE_GROUP, args, getCurrWnd());
				}
				if (result is bool)
					ret = (bool) result; 
					
			}
			finally
			{
				afterGUICommands(saveWin);
			}
			return ret;
		}
		
		/// <summary> set cursor to busy or default.
		/// 
		/// 
		/// </summary>
		/// <param name="busy">  whether is busy or not
		/// 
		/// </param>
		protected internal virtual void  setCursorNow(bool busy, int winNum)
		{
			System.String val = null;
			if (busy)
				val = "wait";
			else
				val = "default";
			object[] args = new object[]{winNum, val};
			callCSCommand(ConstInterface.C_CMD_SET_GLB, args, getCurrWnd());
		}
		
		
		/// <summary> Evaluate a User function.
		/// 
		/// 
		/// </summary>
		/// <param name="funcName"> user function name
		/// </param>
		/// <param name="attrs"> function arguments
		/// </param>
		/// <param name="calledTask"> task calling 
		/// </param>
		protected internal virtual System.String evalUserFunc(System.String funcName, System.String attrs, Task calledTask)
		{
			int winNum = getCurrWnd();
			funcName = funcName.Trim();
			System.String retVal = "";
			int saveWin = beforeGUICommands(calledTask);
			try
			{
				funcName = funcName.Trim();
				if (funcName.Length == 0)
					return retVal;
				
				if (attrs == null)
					attrs = "";
				System.String evalString = funcName + '(' + attrs + ");";
				
				object result;
				object[] args = new object[]{evalString, true};
				result = callCSCommand(ConstInterface.C_CMD_EXEC, args, getCurrWnd());
				if (result is bool)
					retVal = result.ToString().ToLower();
				else
					retVal = result.ToString();
				
				if (retVal.ToUpper().Equals(UNDEFINED.ToUpper()))
					retVal = "";
			}
			finally
			{
				afterGUICommands(saveWin);//Bug 652204 - in case the user function closed the window itself, we do not want to return to it.
			}
			return retVal;

		}
		
		/// <summary> Evaluate a User function.
		/// 
		/// 
		/// </summary>
		/// <param name="evalStr"> expression to evaluate
		/// </param>
		/// <param name="calledTask"> task calling 
		/// </param>
		protected internal virtual System.String evalUserFunc(System.String evalStr, Task calledTask)
		{
			System.String retVal = "";
			int saveWin = beforeGUICommands(calledTask);
			try
			{
				object result;
				object[] args = new object[]{evalStr, true};
				result = callCSCommand(ConstInterface.C_CMD_EXEC, args, getCurrWnd());
				retVal = result.ToString();
				if (retVal.ToUpper().Equals(UNDEFINED.ToUpper()))
					retVal = "";
			}
			finally
			{
				afterGUICommands(saveWin);
			}
			
			return retVal;
		}
		
		/// <summary> Set an attribute of a user object.
		/// 
		/// 
		/// </summary>
		/// <param name="objectRef"> object name
		/// </param>
		/// <param name="attr"> attribute arguments
		/// </param>
		/// <param name="calledTask"> task calling 
		/// </param>
		protected internal virtual bool evalUserObj(System.String objectRef, System.String attr, Task calledTask)
		{
			int saveWin = beforeGUICommands(calledTask);
			System.String cmd = "";
			try
			{
				cmd = getPrefix()+getFullName(objectRef) + ".setAttribute(" + attr + ");";
				addCSCommand(ConstInterface.C_CMD_EXEC, new object[]{cmd, false}, getCurrWnd());
				
			}
			finally
			{
				afterGUICommands(saveWin);
			}
			return true;
		}
		
		/// <summary> Evaluate a User expression.
		/// 
		/// 
		/// </summary>
		/// <param name="evalStr"> expression to evaluate
		/// </param>
		/// <param name="calledTask"> task calling 
		/// </param>
		protected internal virtual bool evalUserObj(System.String evalStr, Task calledTask)
		{
			try
			{
				evalUserFunc(evalStr, calledTask);
			}
			catch (System.SystemException)
			{
				return false;
			}
			return true;
		}
		
		/// <summary> select the given control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">       Control object
		/// 
		/// </param>
		protected internal virtual void setSelect(Control ctrl)
		{
			if (ctrl.getType() == 'T')
			{
				int saveWin = beforeGUICommands(ctrl.getTask());
				try
				{
					object[] args = new object[] { System.Int32.Parse(ctrl.getHtmlId()) };
					addCSCommand(ConstInterface.C_CMD_SELECT, args, getCurrWnd());
				}
				finally
				{
					afterGUICommands(saveWin);
				}
			}
		}
		
		/// <summary> mark text in the given edit/tbox control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">       Control object
		/// </param>
		/// <param name="startIdx">   starting index
		/// </param>
		/// <param name="len">        length to select
		/// 
		/// </param>
		protected internal void markText(Control ctrl, int startIdx, int len)
		{
			if (ctrl.getType() == 'T')
			{
				int saveWin = beforeGUICommands(ctrl.getTask());
				try
				{
					object[] args = new object[] { System.Int32.Parse(ctrl.getHtmlId()), startIdx, len };
					this.callCSCommand(ConstInterface.C_CMD_MARK_TEXT, args, getCurrWnd());
				}
				finally
				{
					afterGUICommands(saveWin);
				}
			}
		}
		
		/// <summary> set text in the given control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual bool markedTextSet(Control ctrl, System.String str)
		{
			int saveWin;
			bool hasSucceeded = false;
			if (ctrl.getType() == 'T')
			{		
				object ret;
				int maskLength = -1;
				saveWin = beforeGUICommands(ctrl.getTask());
				PIC ctrlPic = ctrl.getPIC();
				try
				{
					if (ctrlPic.getAttr() != 'O' && ctrlPic.getAttr() != 'V')
					{
						maskLength = ctrlPic.getMaskLength();
					}
					object[] args = new object[] { System.Int32.Parse(ctrl.getHtmlId()), str, maskLength };
					ret = callCSCommand(ConstInterface.C_CMD_MARKED_TEXT_SET, args, getCurrWnd());
					if (ret != null)
					{				
						hasSucceeded = (bool) ret;
					}
				}
				finally
				{
					afterGUICommands(saveWin);
				}
			}
			return hasSucceeded;
		}
		
		/// <summary> get the marked text of the given control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual System.String markedTextGet(Control ctrl)
		{
			int saveWin;
			System.String returnValue = null;
			if (ctrl.getType() == 'T')
			{		
				object ret;
				saveWin = beforeGUICommands(ctrl.getTask());
				try
				{
					object[] args = new object[] { System.Int32.Parse(ctrl.getHtmlId()) };
					ret = callCSCommand(ConstInterface.C_CMD_MARKED_TEXT_GET, args, getCurrWnd());
					if (ret != null)
					{				
						returnValue = (System.String) ret;
					}
				}
				finally
				{
					afterGUICommands(saveWin);
				}
			}
			return returnValue;
		}
		
		/// <summary> get the caret position in the given control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// </param>
		protected internal virtual int caretPosGet(Control ctrl)
		{
			int saveWin;
			int caretPos = 0;
			if (ctrl.getType() == 'T')
			{		
				object ret;
				saveWin = beforeGUICommands(ctrl.getTask());
				try
				{
					object[] args = new object[] { System.Int32.Parse(ctrl.getHtmlId()) };
					ret = callCSCommand(ConstInterface.C_CMD_GET_CARET_POS, args, getCurrWnd());
					if (ret != null)
					{				
						caretPos = (int) ret;
					}
				}
				finally
				{
					afterGUICommands(saveWin);
				}
			}
			return caretPos;
		}
		
		
		
		/// <summary> Unselect all selections from the given element.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">       Control object
		/// 
		/// </param>
		protected internal virtual void setUnselect(Control ctrl)
		{
			if (ctrl.getType() == 'T')
			{
				int saveWin = beforeGUICommands(ctrl.getTask());
				try
				{
					object[] args = new object[] { System.Int32.Parse(ctrl.getHtmlId()) };
					addCSCommand(ConstInterface.C_CMD_UNSELECT, args, getCurrWnd());
				}
				finally
				{
					afterGUICommands(saveWin);
				}
			}
		}
		
		/// <summary> Get Value of a Control.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">     Control object
		/// 
		/// </param>
		protected internal virtual System.String getCtrlVal(Control ctrl)
		{
			execJSqueue();
			
			int saveWin = beforeGUICommands(ctrl.getTask());
			System.String val;
			try
			{
				
				object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId())};
				val = (System.String) callCSCommand(ConstInterface.C_CMD_GET_CTRL_VAL, args, getCurrWnd());
			}
			finally
			{
				afterGUICommands(saveWin);
			}
			
			return val;
		}
		
		/// <summary>
		/// Parses only the digits before the first dot: "3.0" gives 3 and "12" gives 12, while ""
		/// and ".5" give 0 because nothing precedes the dot.
		/// </summary>
		private int str2Int(System.String str)
		{
			int index = str.IndexOf(".");
			int ret = 0;
			if (index == - 1)
			{
				index = str.Length;
			}
			if (index > 0)
			{
				str = str.Substring(0, (index) - (0));
				ret = System.Int32.Parse(str);
			}
			return ret;
		}
		
		/// <summary>
		/// Newline and carriage return become \n and \r, a backslash is doubled, a double quote
		/// becomes \", the NUL character becomes \\0 and a comma becomes \,.
		/// </summary>
		protected internal System.String makeHTMLBodyPrintable(System.String source)
		{
			System.String[] toFind = new System.String[]{""+'\n', ""+'\r', "'", "" + '\\', "\"", ""+'\x0000', ","};
			System.String[] toReplace = new System.String[]{"\\n", "\\r", "'", "\\\\", "\\\"", "\\\\0", "\\,"};
			System.String destStr = xmlParser.searchAndReplace(source, toFind, toReplace);
			return destStr;
		}

		/// <summary>
		/// URL-encodes the text, then turns the encoded comma %2c into \, and the encoded NUL %00
		/// into \\0; "a,b" encodes to a%2cb and ends as a\,b.
		/// </summary>
		protected internal System.String makeURLPrintable(System.String source)
		{
			System.String retVal = System.Web.HttpUtility.UrlEncode(source);
			System.String[] toFind = { "%2c",  "%00" };  
			System.String[] toReplace = { "\\,", "\\\\0"};
			retVal=xmlParser.searchAndReplace(retVal, toFind, toReplace);
			return retVal;
		}
		
		/// <summary> get the focused radio/checkbox value in the given group.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">   Control object
		/// 
		/// 
		/// </param>
		protected internal virtual System.String getRadioFocused(Control ctrl)
		{
			object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId())};
			System.String retVal = (System.String) callCSCommand(ConstInterface.C_CMD_GET_RADIO_FOCUSED, args, getCurrWnd());
			
			if (retVal != null && !retVal.Equals("null"))
			{
				return "" + str2Int(retVal);
			}
			return "null";
		}
		
		/// <summary>
		/// Flushes all queues only while a status write is pending; otherwise queued commands keep
		/// waiting.
		/// </summary>
		protected internal virtual void  dipslayImmidiate()
		{
			if (displayJSQueue)
				execJSqueue();
		}
		
		/// <summary>
		/// Resends the saved status to window 0 at once and lowers the pending flag; nothing
		/// happens while the flag is down.
		/// </summary>
		protected internal virtual void  displayLastStatusMsg()
		{
			if (displayJSQueue)
			{
				object[] args = new object[]{statusMsg};
				callCSCommand(ConstInterface.C_CMD_STATUS, args, 0);
				displayJSQueue = false;
			}
		}
		
		protected internal virtual long getChangeJSTimestamp()
		{
			return this.changeJSTimestamp;
		}
		
		/// <summary>
		/// Stores the current time as a millisecond reading.
		/// </summary>
		protected internal virtual void  setChangeJSTimestamp()
		{
			this.changeJSTimestamp = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
		}

		/// <summary>
		/// Executes one GUICommands batch; params_Renamed holds the batch and its DOMWndData. While
		/// aborting, only a batch whose first command is cookie get or set, the proxy screen or the
		/// server security screen runs, and any other returns null. On a Magic thread the command
		/// is put on that thread's MGData and the call waits for the GUI thread; otherwise the
		/// batch runs here, and an exception is logged and gives null.
		/// </summary>
		internal System.Object callCmd(System.String cmd, System.Object[] params_Renamed, int wndNum)
		{
			System.String name = System.Threading.Thread.CurrentThread.Name;
			object ret = null;
			if (aborting && ((System.Int32) ((GUICommands) params_Renamed[0]).getCSCommands()[0]) != ConstInterface.CS_CMD_GET_COOKIES && ((System.Int32) ((GUICommands) params_Renamed[0]).getCSCommands()[0]) != ConstInterface.CS_CMD_SET_COOKIES && ((System.Int32) ((GUICommands) params_Renamed[0]).getCSCommands()[0]) != ConstInterface.CS_CMD_PROXY_SCREEN && ((System.Int32) ((GUICommands) params_Renamed[0]).getCSCommands()[0]) != ConstInterface.CS_CMD_SERVER_SECURITY_SCREEN) /*Task aborting*/
				return null;
			
			long startExecGui;
			bool gid;
			startExecGui = (System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond;
			clientManager.writePerfToLog(">>>>Started GUI command");
			if (ClientManager.isMagicThread())
			{
				// The thread name is MG_THREAD followed by the MGData number, e.g. that prefix
				// plus "3" selects MGData 3; a missing MGData returns null.
				int mgdNum = System.Int32.Parse(name.Substring(ConstInterface.MG_THREAD.Length));
				MGData mgd = clientManager.getMgDataTab().getMGData(mgdNum);
				if (mgd == null)
					return null;
				mgd.putGuiCmd(new System.Object[]{cmd, params_Renamed});
				clientManager.signalEOW();
				
				
				// Waits in 5000 ms rounds while the client reports a JS loop in progress. A
				// timeout outside such a loop clears end-of-work, takes the unexecuted command
				// back off the queue and throws JSException.
				do 
				{
					gid =  guiResultReady.startWait(5000);
				}
				while (!gid && clientManager.getInJsLoop());
				
				if (!gid && !clientManager.getInJsLoop())
				{
					clientManager.clearEOW();
					mgd.getGuiCmd();
					clientManager.writeErrorToLog("Gui thread terminated unexpectedly. Recovering...", null);
					throw new JSException("Gui thread terminated unexpectedly. Recovering...");//nobody catches
				}
				// Set by executeGuiCommands just before it signalled.
				ret = guiResultObj;
			}
			else
			{
				try
				{
					// Only the name "c#Command" is run; any other name is logged and gives null.
					if (cmd.Equals("c#Command"))
					{
						ret = ((GUICommands) params_Renamed[0]).execCs((DOMWndData) params_Renamed[1]);
					}
					else
					{
						clientManager.writeErrorToLog("in in guiManager.callCmd() command is invalid cmd is: " + cmd + " it must be c#Command");
					}
				}
				catch (System.SystemException e)
				{
					clientManager.writeErrorToLog(e.Message, e);
					clientManager.writeErrorToLog(e.StackTrace);
					clientManager.writeErrorToLog("in guiManager.callCmd() main window not evaluated");
				}
			}
			clientManager.writePerfToLog("<<<<Finished GUI command (" + (((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond) - startExecGui) + ")");
			return ret;
		}
		
		/// <summary>
		/// Runs on the GUI side: drains the MGData's command queue, storing each result in
		/// guiResultObj and signalling guiResultReady after each one, so the waiting Magic thread
		/// picks up its result. If a command throws, the loop stops, the result becomes null and
		/// the waiter is still signalled.
		/// </summary>
		protected internal virtual void  executeGuiCommands(MGData mgd, int winNum)
		{
			object[] cmd = null;
			
			if (mgd != null)
			{
				
				cmd = (object[]) mgd.getGuiCmd();
				try
				{
					while (cmd != null) // we may handle a couple of commands together (and it's needed for recovery)
					{
						
						if (((System.String) cmd[0]).Equals("c#Command"))
						{
							guiResultObj = ((GUICommands) ((System.Object[]) cmd[1])[0]).execCs((DOMWndData) ((System.Object[]) cmd[1])[1]);
						}
						else
							clientManager.writeErrorToLog("in in GUIManager.executeGuiCommands() command is invalid cmd is: " + cmd + " it must be c#Command");
						//Wake up a Magic thread that is blocked until the eval by gui thread is over
						guiResultReady.signal();
						
						cmd = (object[]) mgd.getGuiCmd();
					}
				}
				catch (System.SystemException e)
				{
					clientManager.writeErrorToLog("in GUIManager.executeGuiCommands(): " + e, e);
					this.guiResultObj = null;
					guiResultReady.signal();
				}
			}
		}
		
		
		/// <summary>
		/// Creates a fresh DOMWndData bound to browserWindow. It is appended when the list has no
		/// slot at windowNum, otherwise it replaces the existing slot without releasing the old
		/// entry, which setWindowsArrayElement would do.
		/// </summary>
		protected internal virtual void  addWnd(int windowNum)
		{
			if (DOMWnds.Count <= windowNum)
			{
				DOMWnds.Add(new DOMWndData(browserWindow, this, clientManager, windowNum));
			}
			else
			{
				DOMWnds[windowNum] = new DOMWndData(browserWindow, this, clientManager, windowNum);
			}
		}
		
		/// <summary> Set Options to a SELECT object.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">  Control Ibject
		/// </param>
		/// <param name="text">   options to appear
		/// </param>
		/// <param name="value_Renamed">  correspondent values of the Options
		/// 
		/// </param>
		protected internal virtual void  setOptionsToSelectCtrl(Control ctrl, System.String[] text, System.String[] value_Renamed, GUICmdsCollection cmdsBuf)
		{
			int nmb = (text == null?0:text.Length) + (value_Renamed == null?0:value_Renamed.Length);
			
			object[] args = new object[]
			{
				System.Int32.Parse(ctrl.getHtmlId()), 
				text, 
				value_Renamed, 
				nmb > 100
			};
			cmdsBuf.addCSCommand(ConstInterface.C_CMD_SET_COMBO_OPTIONS, args);
		}
		
		
		/* PRIVATE METHODS */
		////////////////// Printable Funcitons ////////////////////////////////////////////////
		
		protected internal System.String makeValueOptions(System.String source)
		{
			System.String[] toFind = new System.String[]{"\\\\", "\\-", "\\,"};
			System.String[] toReplace = new System.String[]{"" + '\\', "-", ","};
			
			return xmlParser.searchAndReplace(source, toFind, toReplace);
		}
		
		/// <summary>
		/// Turns the HTML_COMMA, HTML_BACKSLASH and HTML_HYPHEN constants back into a comma, a
		/// backslash and a hyphen.
		/// </summary>
		protected internal System.String makePrintableOptions(System.String source)
		{
			System.String[] toFind = new System.String[]{ConstInterface.HTML_COMMA, ConstInterface.HTML_BACKSLASH, ConstInterface.HTML_HYPHEN};
			System.String[] toReplace = new System.String[]{"" + ',', "" + '\\', "-"};
			
			return xmlParser.searchAndReplace(source, toFind, toReplace);
		}
		
		/// <summary>
		/// A doubled backslash stays doubled and a single one is doubled; \- and \, lose their
		/// backslash; newline, carriage return, apostrophe, double quote and NUL become \n, \r, \',
		/// \" and \0; the HTML comma, backslash and hyphen constants become a comma, a doubled
		/// backslash and a hyphen.
		/// </summary>
		protected internal System.String makePrintableHtml(System.String source)
		{
			System.String[] toFind = new System.String[]{"\\\\", "" + '\\', "\\-", "\\,", "" + '\n', "" + '\r', "'", "\"", ""+'\x0000', ConstInterface.HTML_COMMA, ConstInterface.HTML_BACKSLASH, ConstInterface.HTML_HYPHEN};
			System.String[] toReplace = new System.String[]{"\\\\", "\\\\", "-", ",", "\\n", "\\r", "\\'", "\\\"", "\\0", ",", "\\\\", "-"};
			
			return xmlParser.searchAndReplace(source, toFind, toReplace);
		}
		
		
		/// <summary> make source printeble to html.
		/// 
		/// 
		/// </summary>
		/// <param name="type">  character to search for and replace its with other character.
		/// This may be type of printed token (type 1 or 4) or type of last token, for example
		/// "what1,what2" will have types 1 and 2 for printed token and type 4 and 2 for the
		/// last token.
		/// </param>
		/// <param name="source">source string to be converted to realy printeble string.
		/// </param>
		protected internal virtual System.String makePrintableTokens(System.String source, char type)
		{
			System.String[] toFind = new System.String[]{"" + '\\', "-", ","};
			System.String[] toReplace = new System.String[]{"\\\\", "\\-", "\\,"};
			System.String[] toFindHtml = new System.String[]{ConstInterface.HTML_BACKSLASH, ConstInterface.HTML_HYPHEN, ConstInterface.HTML_COMMA};
			
			System.String destStr;
			switch (type)
			{
				
				case '\u0001': 
					destStr = xmlParser.searchAndReplace(source, toFind, toFindHtml);
					break;
				
				case '\u0002': 
					destStr = xmlParser.searchAndReplace(source, toReplace, toFindHtml);
					break;
				
				case '\u0004': 
					destStr = xmlParser.searchAndReplace(source, toFindHtml, toReplace);
					break;
				
				case '\u0003': 
					destStr = xmlParser.searchAndReplace(source, toFindHtml, toFind);
					break;
				
				default:  //don't change
					
					destStr = source;
					break;
				
			}
			return destStr;
		}
		
		
		/// <summary> make source printeble to html.
		/// 
		/// 
		/// </summary>
		/// <param name="type">  character to search for and replace its with other character.
		/// This may be type of printed token (type 1 or 4) or type of last token, for example
		/// "what1,what2" will have types 1 and 2 for printed token and type 4 and 2 for the
		/// last token.
		/// </param>
		/// <param name="source">vector of strings to be converted to realy printeble strings.
		/// </param>
		protected internal virtual void  makePrintableTokens(System.Collections.ArrayList source, char type)
		{
			if (source != null)
			{
				int vecLength = source.Count;
				System.String token;
				
				for (int i = 0; i < vecLength; i++)
				{
					token = (System.String) source[i];
					source[i] = makePrintableTokens(token, type);
				}
			}
		}
		
		/// <summary>
		/// Switches to the task's window when it differs and returns the window that was current
		/// before, which callers pass to afterGUICommands in a finally block; a null task leaves
		/// the window as is.
		/// </summary>
		protected internal virtual int beforeGUICommands(Task task)
		{
			int saveWin = getCurrWnd();
			if (task != null)
			{
				int cuWin = task.getWinNum();
				if (cuWin != saveWin)
				{
					setCurrWnd(cuWin);
				}
			}
			return saveWin;
		}
		
		protected internal virtual void  afterGUICommands(int oldWinNum)
		{
			int curwin = getCurrWnd();
			if (oldWinNum != curwin)
			{
				//there's no need to restore it to focuse
				setCurrWnd(oldWinNum);
			}
		}
		
		/// <summary>
		/// Wraps the name in a document.all lookup, so "box" gives document.all["box"]; the name is
		/// inserted without escaping.
		/// </summary>
		protected internal virtual System.String getFullName(System.String ctrlName)
		{
			return "document.all[\"" + ctrlName + "\"]";
		}
		
		/// <summary>
		/// True only when the page variable ASTRA holds the boolean true; like getVarValue it must
		/// be called off the Magic threads.
		/// </summary>
		protected internal virtual bool getAstraRecord()
		{
			object ret = getVarValue("ASTRA");
			return ret is bool && (bool)ret == true;
		}
		
		/// <summary>
		/// Queued only when property 216 checks true on the table control.
		/// </summary>
		protected internal virtual void  updateBordersVisibility(Control tableCtrl, System.String visibleVal)
		{
			if (tableCtrl.checkProp(216, true))
			{
				object[] args = new object[]{System.Int32.Parse(tableCtrl.getHtmlId()), visibleVal};
				addCSCommand(ConstInterface.C_CMD_BMI_BORDER, args, getCurrWnd());
			}
		}
		
		protected internal virtual System.String getCurrClass(Control ctrl)
		{
			return getCss(ctrl, true);
		}

		protected internal virtual System.String getCurrStyle(Control ctrl)
		{
			return getCss(ctrl, false);
		}

		/// <summary>
		/// Runs at once in the current window; a null result or "undefined" gives empty text.
		/// </summary>
		private System.String getCss(Control ctrl, bool isClass)
		{
			System.String valClass;
			object[] argsCls = new object[]{System.Int32.Parse(ctrl.getHtmlId())};
			if (isClass)
			{
				valClass = (System.String) callCSCommand(ConstInterface.C_CMD_GET_CLASS, argsCls, getCurrWnd());
			}
			else
			{
				valClass = (System.String) callCSCommand(ConstInterface.C_CMD_GET_STYLE, argsCls, getCurrWnd());
			}
			if (valClass == null || valClass.Equals(UNDEFINED))
				valClass = "";
			return valClass;
		}

		/// <summary>
		/// The integer result is returned as text, so 640 gives "640".
		/// </summary>
		protected internal virtual System.String getFormSize(int formProp)
		{
			object[] args = new object[]{formProp};
			return (int) callCSCommand(ConstInterface.CS_CMD_GET_FORM_SIZE, args, getCurrWnd()) + "";
		}
		
		/// <summary> is parkable.
		/// 
		/// 
		/// </summary>
		/// <param name="ctrl">  control object
		/// 
		/// </param>
		protected internal virtual bool isParkable(Control ctrl)
		{
			int saveWin = 0;
			bool retVal;
			try
			{
				saveWin = beforeGUICommands(ctrl.getTask());
				//bug #601448
				if (ctrl.getTask().getMGData().unloadState() == 'N')
				{
					object[] args = new object[]{System.Int32.Parse(ctrl.getHtmlId())};
					if (!ctrl.getTask().startProcess())
						setInterruptGuiCmd(ctrl.getTask().getMGData().getId());
					object retCode = callCSCommand(ConstInterface.C_CMD_IS_PARKABLE, args, getCurrWnd());
					bool wasVisible = (retCode is bool)?(bool) retCode:true;
					setInterruptGuiCmd(- 1);
					return wasVisible;
				}
				else
					return true;
			}
			finally
			{
				afterGUICommands(saveWin);
			}
		}
		
		protected internal virtual System.String getFrameName(int winNum)
		{
			object[] args = new object[]{winNum};
			return (System.String) callCSCommand(ConstInterface.C_CMD_GET_FRAME_NAME, args, getCurrWnd());
		}
		
		/// <summary>
		/// Empty names give empty text without a GUI call; otherwise the lookup runs at once in
		/// window wndNum, whose slot is created if missing.
		/// </summary>
		protected internal virtual System.String getCtrlIds(System.String ctrlNames, int wndNum)
		{
			if (ctrlNames.Length == 0)
				return "";
			
			System.String val = null;
			if (DOMWnds.Count <= wndNum)
				addWnd(wndNum);
			object[] args = new object[]{ctrlNames};
			val = (System.String) callCSCommand(ConstInterface.C_CMD_GET_ELEM_NAME, args, wndNum);
			
			return val;
		}
		
		/// <summary> Open a Browser window.
		/// 
		/// 
		/// </summary>
		protected internal virtual void  openWin(Task callingTask, System.String frame, System.String overlayingTaskId, Command openUrlCmd, bool standAlone, bool byBatch)
		{
			int callingWnd;
			int mgdNum = - 1;
			System.String xml = null;
			MGData oldMgd = null;
			MGData mgd = null;
			Task tempTask = null;
			bool success = false;
			Control ctrl;
			Task currTask;
			EventsManager EM = clientManager.getEventsManager();
			
			MGDataTable mgdTable = clientManager.getMgDataTab();
			System.String windowName = null;
			bool reuseWnd = false;
			
			DOMWndData dw = null;
			bool isModal = false;
			
			// Visual Mode 
			if (clientManager.getIsSystemEvent()){
				setMagicEvent(true);
				
			}
			
			// A standalone open has no calling task, so the current window acts as opener.
			if (!standAlone)
				callingWnd = callingTask.getWinNum();
			else
				callingWnd = getCurrWnd();
			// Only a result above 0 counts as an existing window here; 0 and -1 fall through to
			// the frame checks.
			mgdNum = mgdTable.locateWindow(frame);
			//first we should get the number of the window for the task to be parked in
			if (mgdNum > 0)
			{
				reuseWnd = true;
				if (DOMWnds != null && DOMWnds.Count > mgdNum)
				{
					dw = (DOMWndData) DOMWnds[mgdNum];
				}
				if (dw != null)
				{
					dw.setCanCloseWin(false);
				}
				windowName = frame;
			}
			else if (frame != null && !frame.Equals("__new"))
			{
				// frameExists answers true for "_top", so that name always takes the reuse path.
				if (frameExists(frame))
				{
					reuseWnd = true;
				}
				else
				{
					windowName = frame;
				}
			}
			else
			{
				windowName = "_MGWIN_" + mgdTable.getSize() + "_" + EM.getContextId();
			}

			if (!reuseWnd)
			{
				//open a new win
				mgdNum = mgdTable.getSize();
				frame = "";
			}
			else if (frame != null)
			{
				//when opening to a frame the winNum is not decided yet
				if (mgdNum == - 1)
				{
					// -1 means the frame was found only in the page: "_top" maps to window 0, any
					// other name is searched among the MGData frames.
					if (frame.Equals("_top"))
						mgdNum = 0;
					else
						mgdNum = mgdTable.locateFrame(frame);
				}
				// A frame with no MGData of its own gets a new MGData number and keeps its frame
				// name.
				if (mgdNum < 0)
				{
					mgdNum = mgdTable.getSize();
					//frame remains
				}
				else
				{
					// An existing MGData is being overlaid; success later triggers redrawing of
					// the old window's ancestor tasks.
					success = true;
					oldMgd = mgdTable.getMGData(mgdNum);
					EM.setIgnoreUnknownAbort(true);
					//bug #411014
					if (!oldMgd.isAborting())
					{
						// Throws ApplicationException when the calling task descends from the
						// first task of the window it would overlay.
						if (!standAlone && callingTask.isDescendentOf(oldMgd.getFirstTask()))
						{
							throw new ApplicationException("in GUIManager.openWin() a child task cannot overlay its ancestor (frame name = '" + frame + "')");
						}
						// Overlaying window 0 from a task ends the top task and then either
						// reports overlay failure, when execution was stopped, or hands off to an
						// unload command; either way this method returns without opening. A
						// standalone open instead reuses window 0's frame name when it has one.
						if (mgdNum == 0)
						{
							if (!standAlone)
							{
								oldMgd.getFirstTask().endTask(true, true);

								if (EM.stopExecution())
								{
									EM.failTaskOverlay(overlayingTaskId, oldMgd);
									return ;
								}
								Command cmd = Command.createUnloadCommand(clientManager);
								cmd.execTopWindowOverlay(overlayingTaskId);
								return ;
							}
							else
							{
								System.String frameName = getFrameName(0);
								if (frameName.Length > 0)
								{
									frame = frameName;
								}
							}
						}
						
						// If aborting the old window or its descendants fails, nothing is opened.
						if (!EM.abortMgd(oldMgd, overlayingTaskId))
						{
							return ;
						}
						
					}
					
					if (!EM.abortDescendentMgds(oldMgd, overlayingTaskId))
					{
						return ;
					}
				}
			}
			
			if (openUrlCmd != null && !standAlone)
			{
				//to reexecute the command on recovery
				CommandsTable cmds = mgdTable.getMGData(callingWnd).getServerCmdsTab();
				cmds.addCmd(openUrlCmd);
			}
			
			// Flushes queued commands before opening so earlier screen changes reach the page
			// first.
			execJSqueue();
			
			int saveWin = getCurrWnd();
			
			// The parent is modal when the calling task's context task belongs to a modal MGData.
			bool isParentModal = !standAlone && callingTask.getContextTask().getMGData().isModal();

			int retryInd = 0;
			// Retries while the reply is exactly <!--REQ_NOT_RECIEVED-->, which the other overload
			// returns after a "-3" poll result, up to MAX_RETRY_COUNT attempts; any other reply or
			// null ends the loop.
			while ( retryInd < ConstInterface.MAX_RETRY_COUNT ) {
				retryInd += 1;
				xml = openWin(callingWnd, mgdNum, frame, windowName, isParentModal, openUrlCmd, standAlone, byBatch);
				if ( xml == null || !xml.Equals( "<!--REQ_NOT_RECIEVED-->" ) ) {
					break;
				}
			}
			if (!standAlone)
			{
				// A null, empty or "undefined" reply only logs an error and opens nothing further.
				if (xml!=null && !xml.Equals(UNDEFINED) && xml.Length>0)
				{
					
					//windows may be unloaded
					if (clientManager.isScrambled())
					{
						xml = clientManager.getXMLParser().unScramble(xml);
					}
					// Only a brand-new window (empty frame) checks modality: a modal parent, or
					// window data containing <modal>1</modal>, makes it modal.
					if (frame.Length == 0)
					{
						System.String winXml = getWinDataXml(mgdNum);
						if (callingTask.getContextTask().getMGData().isModal())
						{
							isModal = true;
						}
						if (winXml.IndexOf("<modal>1</modal>") > - 1)
						{
							isModal = true;
						}
					}
					try
					{
						Process.GetCurrentProcess().GetType();
						// Forces a garbage collection when more than 30000000 bytes are in use
						// before loading the new window's data.
						if (System.GC.GetTotalMemory(false) > 30000000)
						{
							System.GC.Collect();
						}

						clientManager.initData(xml, mgdNum, false, isModal, callingTask, null);
					}
					finally
					{
						// The ignore-unknown-abort flag raised for an overlay is cleared even if
						// loading throws.
						EM.setIgnoreUnknownAbort(false);
					}
					mgd = mgdTable.getMGData(mgdNum);
					mgd.setFrameName(frame);
					mgd.setWinName(windowName);
					
					freeWindow(mgdNum);
					
					// After an overlay, each ancestor of the old window's first task is redrawn,
					// starting from its parent.
					if (success)
					{
						tempTask = oldMgd.getFirstTask();
						while ((tempTask = tempTask.getParent()) != null)
						{
							tempTask.refreshDisplay(false);
						}
					}
					
					if (magicWindowExists(mgdNum))
					{
						// A modal window is pushed on the modal stack and the caller's MGData
						// starts and waits for it; the steps after waitForSon restore the opener
						// as current window and focus, refocusing the last focused control or,
						// when there is none, moving the first task to its first control. A
						// non-modal window just starts the program.
						if (isModal)
						{
							mgd = callingTask.getMGData();
							clientManager.modalWinsStackPush(mgdNum);
							clientManager.resetClick();
							mgd.startSon();
							mgd.waitForSon();
							clientManager.modalWinsStackPeek();
							clientManager.setCurrWindow(saveWin);
							clientManager.getEventProcessor().setCurrFocussedWnd(saveWin);
							ctrl = clientManager.getLastFocusedControl();
							if (ctrl == null)
							{
								/* let us know where it should become focused*/
								currTask = mgd.getFirstTask();
	
								currTask.moveToFirstCtrl();
							}
							else
							{
								setFocus(ctrl);
							}
						}
						else
							clientManager.startProg();
					}
					else
					{
						clientManager.writeErrorToLog("in guiManager.openWin(): newly opened window could not be accessed. Ignoring", null);
					}
				}
				else
				{
					clientManager.writeErrorToLog("in guiManager.openWin(): newly opened window could not be accessed. Ignoring", null);
				}
				
			}
		}

		/// <summary>
		/// Runs in window winNum itself; a non-string result gives empty text.
		/// </summary>
		protected internal virtual System.String getWinDataXml(int winNum)
		{
			object ret = callCSCommand(ConstInterface.C_CMD_GET_WIN_DATA_XML, new object[] { winNum }, winNum);
			return ret is System.String ? (System.String)ret : "";
		}
		
		protected internal virtual void  setOpenWinState(char val)
		{
			openWinState = val;
		}
		
		protected internal virtual char getOpenWinState()
		{
			return openWinState;
		}
		
		/// <summary>
		/// Acts only when mgdId matches the id registered by isParkable: it interrupts the waiting
		/// Magic thread and calls get(true) on the JS events queue.
		/// </summary>
		protected internal virtual void  interruptGuiCmd(int mgdId)
		{
			if (this.idInterruptedGuiCmd == mgdId)
			{
				guiResultReady.interrupt();
				clientManager.getEventsManager().getJSEventsQueue().get(true);
			}
		}
		
		private void  setInterruptGuiCmd(int val)
		{
			this.idInterruptedGuiCmd = val;
		}
		
		/// <summary> Get the tag list and the data of an xml data island.
		/// 
		/// 
		/// </summary>
		/// <param name="id">             island number
		/// </param>
		/// <param name="openerNum">      number of the opening window
		/// </param>
		/// <param name="xmlIslandId">    id of the xml data island
		/// </param>
		/// <param name="getTagList">     whether the tag list is requested
		/// 
		/// 
		/// </param>
		protected internal virtual System.String[] getXMLIslandData(int id, int openerNum, System.String xmlIslandId, bool getTagList)
		{
			object[] argsReady = new object[]{xmlIslandId, id, false, openerNum, "The loading of the xml data island is still in progress. Press OK to wait for its completion or Cancel to abort.", getTagList};
			System.String xml = null;
			long nowTime;
			long startTime;
			System.String[] ret = new System.String[2];

			xml = (System.String) callCSCommand(ConstInterface.C_CMD_GET_TAG_IDS, argsReady, openerNum);
			startTime = nowTime = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
			while (xml.Equals("0"))
			{
				try
				{
					System.Threading.Thread.Sleep(new System.TimeSpan((System.Int64) 10000 * (20)));
				}
				catch (System.Threading.ThreadInterruptedException)
				{
				}
				nowTime = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
				if (nowTime - startTime > 20000)
				{
					argsReady[2] = true;
				}
				
				xml = (System.String) callCSCommand(ConstInterface.C_CMD_GET_TAG_IDS, argsReady, openerNum);
				
				if ((bool) argsReady[2])
				{
					argsReady[2] = false;//cancel just resets timeout
					startTime = ((System.DateTime.Now.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond);
				}
			}
			if (xml.StartsWith("-2"))
				throw new System.ApplicationException("Client cannot continue processing after aborting the content loading!");

				// On success ret[0] is the second part of the comma-separated reply as returned by
				// getReflist, and ret[1] is the reply from the first <empty> tag to the end.
				System.Collections.IEnumerator xmlIslandParts = xmlParser.getReflist(xml, ',', false, 2);
				
				xmlIslandParts.Reset(); xmlIslandParts.MoveNext(); xmlIslandParts.MoveNext();
				
				ret[0] = (System.String) xmlIslandParts.Current;
				ret[1] = xml.Substring(xml.IndexOf("<empty>"));

			return ret;
		}
		
		protected internal virtual bool getInOpenWim()
		{
			return inOpenWin;
		}
		
		protected internal void  setInOpenWinVal(bool newVal)
		{
			this.inOpenWin = newVal;
		}
		
		/// <summary>
		/// Null for a negative or out-of-range number or an empty slot.
		/// </summary>
		protected internal virtual DOMWndData getWindowsArrayElement(int winNum)
		{
			DOMWndData element = null;
			if (DOMWnds != null)
			{
				if (winNum >= 0 && DOMWnds.Count > winNum)
				{
					element = ((DOMWndData) DOMWnds[winNum]);
				}
			}
			return element;
		}
		
		protected internal int getWindowsArraySize()
		{
			int size = 0;
			if (DOMWnds != null)
			{
				size = DOMWnds.Count;
			}
			return size;
		}
		
		/// <summary>
		/// Appends when the list has no slot at winNum. When replacing a different non-null entry,
		/// its controls are released first and then the entry itself; storing the same object again
		/// releases nothing.
		/// </summary>
		protected internal virtual void  setWindowsArrayElement(int winNum, DOMWndData newElement)
		{
			if (DOMWnds.Count <= winNum)
			{
				DOMWnds.Add(newElement);
			}
			else
			{
				if (!Object.ReferenceEquals(newElement, DOMWnds[winNum]) && DOMWnds[winNum] != null)
				{
					// try to release controls for re-use
					((DOMWndData)DOMWnds[winNum]).tryToReleaseControls();
					// try to release controls and form objects
					((DOMWndData) DOMWnds[winNum]).tryToRelease();
				}
				DOMWnds[winNum] = newElement;
			}
		}
		
		/// <summary>
		/// Releases only the old entry's controls, not the entry itself; winNum must be within the
		/// list, since the indexer throws otherwise.
		/// </summary>
		protected internal virtual void  setWindowsArrayElementWithNull(int winNum)
		{
			//release DOM ref
			if (DOMWnds[winNum] != null)
				((DOMWndData) DOMWnds[winNum]).tryToReleaseControls();

			DOMWnds[winNum] = null;
		}
		
		/// <summary>
		/// Resets the verify state of every non-null window.
		/// </summary>
		protected internal void  unverifyWindows()
		{
			for (int i = 0; i < DOMWnds.Count; i++)
			{
				DOMWndData windowData = ((DOMWndData) DOMWnds[i]);
				if (windowData != null)
				{
					windowData.resetVerify();
				}
			}
		}
		
		protected internal System.Text.StringBuilder getHtmlError()
		{
			return htmlErrorList;
		}
		
		protected internal void  setErrorWnd(mshtml.IHTMLWindow2 wnd)
		{
			this.errorWnd = wnd;
		}
		
		protected internal mshtml.IHTMLWindow2 getErrorWnd()
		{
			return this.errorWnd;
		}
		
		protected internal void  setErrorDoc(mshtml.IHTMLDocument2 doc)
		{
			this.errorDoc = doc;
		}
		
		protected internal mshtml.IHTMLDocument2 getErrorDoc()
		{
			return this.errorDoc;
		}
		
		protected internal ClientManager getClientManager()
		{
			return clientManager;
		}
		
		/// <summary>
		/// A window with no entry counts as aborting, so the default is true.
		/// </summary>
		protected internal bool getWinAbortFlag(int winNum)
		{
			bool isAborting = true;
			if (DOMWnds != null)
			{
				if (DOMWnds.Count > winNum && DOMWnds[winNum] != null)
				{
					isAborting = ((DOMWndData) DOMWnds[winNum]).getAbortFlag();
				}
			}
			return isAborting;
		}
		
		protected internal System.String getBodyDirection(int winNum)
		{
			return (System.String) directions[winNum];
		}
		
		/// <summary>
		/// The old entry is removed first because Hashtable.Add throws on an existing key; the
		/// direction text is read at once from window winNum.
		/// </summary>
		private void  setBodyDerection(int winNum)
		{
			directions.Remove(winNum);
			System.String dir = (System.String) callCSCommand(ConstInterface.C_CMD_GET_BODY_DIR, null, winNum);
			directions.Add(winNum, dir);
		}
		
		
		/// <summary>
		/// Runs at once in window winNum and returns the result as text.
		/// </summary>
		protected internal System.String getCookies(int winNum)
		{
			return (System.String) callCSCommand(ConstInterface.C_CMD_GET_COOKIE, null, winNum);
		}
		
		protected internal double getAfterCloseWin()
		{
			return afterCloseWin;
		}
		
		protected internal void  setAfterCloseWin(double newVal)
		{
			afterCloseWin = newVal;
		}
		
		protected internal void  setBatchStandAloneWin(mshtml.IHTMLWindow2 target)
		{
			batchStandAloneWin = target;
		}
		
		protected internal mshtml.IHTMLWindow2 getBatchStandAloneWin()
		{
			return batchStandAloneWin;
		}

		protected internal void  setBatchStandAloneURL(System.String url)
		{
			batchStandAloneUrl = url;
		}
		
		protected internal System.String getBatchStandAloneURL()
		{
			return batchStandAloneUrl;
		}

		/// <summary>
		/// A null frame is sent as empty text; the HTML opens at once from the current window.
		/// </summary>
		protected internal virtual void  openNewStandaloneWindow(System.String html, System.String frame)
		{
			object[] args = new object[]{html, (frame == null)?"":frame};
			callCSCommand(ConstInterface.C_CMD_OPEN_NEW_WIN_HTML, args, getCurrWnd());
		}

		/// <summary>
		/// Appends to the pending clipboard text, and a null value adds nothing; always returns
		/// true.
		/// </summary>
		protected internal bool clipboardAdd(System.String val)
		{
			if (val == null)
				return true;
			if (clipboardData == null)
				clipboardData = "";
			clipboardData += val;
			return true;
		}

		/// <summary>
		/// Sends the pending text to window 0 with the write sub-command. The buffer is cleared
		/// only when the GUI reports success, so a failed write keeps the text.
		/// </summary>
		protected internal bool clipboardWrite()
		{
			bool ret;
			object[] args = new object[]{ConstInterface.C_CMD_CLIPBOARD_WRITE, clipboardData};
			ret = (bool) callCSCommand(ConstInterface.C_CMD_CLIPBOARD, args, 0);
			if (ret)
				clipboardData = "";
			return ret;
		}
		
		/// <summary>
		/// Reads through window 0 with the read sub-command; null when the GUI returns nothing.
		/// </summary>
		protected internal System.String clipboardRead()
		{
			System.String ret = null;
			object x;

			object[] args = new object[]{ConstInterface.C_CMD_CLIPBOARD_READ};
			x = callCSCommand(ConstInterface.C_CMD_CLIPBOARD, args, 0);
			if (x != null)
				ret = (System.String) x;
			return ret;
		}

		protected internal void  setMainTopSafe(int val)
		{
			IsMainTopSafe = val;
		}
		
		protected internal int getMainTopSafe()
		{
			return IsMainTopSafe;
		}
	}
}
