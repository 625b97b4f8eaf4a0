/*
 * Holds screen commands as pairs of a command id and its argument array, then replays them against
 * one window's DOM wrapper. addCsCommand and addCmd fill the shared list. execCommands passes this
 * queue and the target window to GUIManager.callCmd under the name "c#Command", then empties the
 * list. execCs walks the pairs in the order they were added, calls the matching DOMWndData method
 * for each, and returns the value of the last query command. The list is the only state, and
 * getCSCommands and addCmd work on it by reference.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using mshtml;


namespace browserClient
{
	/**
	 * handles CS's gui commands. Commands like changing colors, setting text, etc...
	 */
	class GUICommands
	{		
		// holds commands
		private ArrayList CSCommands;
		/// <summary>
		/// Supplies the client manager used for logging and the callCmd entry through which a
		/// queued batch is handed on.
		/// </summary>
		private GUIManager guiManager;			
		
		/// <summary>
		/// The queue starts empty, so execCommands makes no call until addCsCommand or addCmd has
		/// added something.
		/// </summary>
		public GUICommands (GUIManager guiManager)
		{
			this.guiManager = guiManager;
			// Entries alternate: a boxed int command id, followed by its Object[] arguments.
			CSCommands = new ArrayList();
		}
		
		/**
		 * add cs command to list
		 */
		public void addCsCommand (int cmdType, Object[] args)
		{
			// Each command takes two slots, id first and arguments second. execCs reads index j as
			// the id and j + 1 as its arguments, so adding only one of the two would shift every
			// later pair.
			CSCommands.Add(cmdType);
			CSCommands.Add(args);
		}
		
		/// <summary>
		/// Appends the other queue's pairs after the ones already here and keeps their order. The
		/// argument arrays are shared rather than copied, and the other queue is left unchanged.
		/// </summary>
		public void addCmd (GUICommands cmd){
			CSCommands.AddRange(cmd.CSCommands);
		}
		/**
		 * Executes C# commands
		 */
		public void execCommands (DOMWndData executer)
		{
			// An empty queue makes no call and leaves the list untouched.
			if (CSCommands.Count > 0){						
				// The command name, this queue and the executing window go to GUIManager.callCmd,
				// together with that window's number.
				guiManager.callCmd ("c#Command", new Object[]{this, executer}, executer.getWinNum());											
				// The list is cleared only after callCmd returns. If callCmd throws, the pairs
				// stay queued and are included in the next execCommands.
				CSCommands.RemoveRange (0, CSCommands.Count);
			}	
		}

		/**
		 * evecute cs commands. Called when call from javascript
		 */
		protected internal Object execCs (DOMWndData executer){			
			// Declared once because C# switch sections share one scope. ctrlId, value, visValue,
			// url, winNum and other locals are reused across cases.
			Int32 ctrlId;
			// Holds the value of the last query command in the batch. Each query overwrites it,
			// and commands that return nothing leave it as it was. Example: GETCTRLIDS, then
			// FOCUS, then GET_XML returns the GET_XML value.
			Object result = null;
			ClientManager cm = guiManager.getClientManager();
			try{
				// Steps by two over the id and argument pairs. An odd trailing entry would make
				// CSCommands[j + 1] throw, and the catch below would log it.
				for (int j = 0; j < CSCommands.Count; j += 2) {
						
					// Unboxing requires the id to have been stored as an int. A boxed long or
					// short here throws.
					int cmdId = (int)CSCommands[j];				
					object[] args = (Object[])CSCommands[j + 1];
					// With args {5, true} the console line reads ", 5, True". A null argument
					// array prints an empty string, and a null element adds just the separator.
					if (cm.logGuiMsgs()){
						cm.logit((" on window " + executer.getWinNum() + ": " + ClientManager.getCommandString(cmdId)));
						String s = "";
						for (int k = 0; args != null && k < args.Length; k++) {
							s += ", " + args[k];
						}
						cm.printConsole(s);						
					}
						
					// Ids with no matching case are skipped silently. Each case unboxes its
					// arguments by position, so a wrong type or a short array throws and ends the
					// whole batch in the catch below.
					switch (cmdId) {
							
						// This id passes the boolean in args[1] to selectRow as its forceSameRow
						// flag.
						case GUIManager.SELECT_ROW:
							ctrlId = (int)args[0];
							bool forceSameRow = (bool)args[1];
							executer.selectRow(ctrlId, forceSameRow);		
							break;
						
						case GUIManager.FOCUS:
							ctrlId = (int)args[0];
							executer.focus(ctrlId);
							break;
						
						case GUIManager.SELECT:
							ctrlId = (int)args[0];
							executer.select(ctrlId);
							break;
						
						case GUIManager.UNSELECT:
							ctrlId = (int)args[0];
							executer.unSelect(ctrlId);
							break;
						
						case GUIManager.SETWINDOWID:
							int currWnd = (int)args[0];
							executer.setCurrWnd(currWnd);
							break;
						
						// The search string goes to getCtrlIds, and its answer becomes the batch
						// result.
						case GUIManager.GETCTRLIDS:
							String searchStr = (String)args[0];
							result = executer.getCtrlIds(searchStr);
							break;
						
						case GUIManager.CHANGECOLOR:
							ctrlId = (int)args[0];
							String foreColor = (String)args[1];
							String backColor = (String)args[2];
							executer.changeCtrlColor(ctrlId, foreColor, backColor);
							break;
						
						case GUIManager.SETVISIBLE:
							ctrlId = (int)args[0];
							bool visible = (bool)args[1];
							executer.setCtrlVisibility(ctrlId,visible);
							break;
						
						case GUIManager.SETBORDERSVISIBLE:
							ctrlId = (int)args[0];
							String visValue = (String)args[1];
							executer.updateBordersVisibility(ctrlId, visValue);
							break;
						
						case GUIManager.SETRADIOVISIBLE:
							ctrlId = (int)args[0];
							visValue = (String)args[1];
							executer.setRadioVisibility(ctrlId, visValue);
							break;
						
						case GUIManager.SETDISABLED:
							ctrlId = (int)args[0];
							bool disabled = (bool)args[1];
							executer.setCtrlDisable(ctrlId, disabled);
							break;
						
						case GUIManager.SETBOOLATTR:
							ctrlId = (int)args[0];
							String attr = (String)args[1];
							bool val = (bool)args[2];
							executer.setBoolAttr(ctrlId, attr, val);
							break;
						
						// args[3] is the value that setPositionAttr gives the attribute named in
						// args[2].
						case GUIManager.SETPOSITIONATTR:
							ctrlId = (int)args[0];
							String posType = (String)args[1];
							String posLocation = (String)args[2];
							int posVal = (int)args[3];
							executer.setPositionAttr(ctrlId, posType, posLocation, posVal);
							break;
						
						case GUIManager.SETTOOLTIP:
							ctrlId = (int)args[0];
							String txt = (String)args[1];
							executer.setCtrlTooltip(ctrlId, txt);
							break;

						case GUIManager.SETIFRAMETOOLTIP:
							String frameName = (String)args[0];
							String tooltip = (String)args[1];
							executer.setIframeToolTip(frameName, tooltip);
							break;
						
						case GUIManager.SETSIMPLESTRING:
							ctrlId = (int)args[0];
							String attributeName = (String)args[1];
							String attributeValue = (String)args[2];
							executer.setSimpleStringAtt(ctrlId,attributeName, attributeValue);						
							break;

						case GUIManager.SET_SELECTION_ROW:
							ctrlId = (int)args[0];    
							int size = (int)args[1];
							executer.setSelectionRow(ctrlId, size);						
							break;
									
						case GUIManager.SETMAXLENGTH:
							ctrlId = (int)args[0];    
							int maxLength = (int)args[1];
							executer.setMaxLength(ctrlId, maxLength);
							break;
						
						case GUIManager.CLIPBOARD:
							// When the first argument equals 339, args[1] is written to the
							// clipboard; any other value reads the clipboard instead. Either way,
							// the outcome becomes the batch result.
							if ((int)args[0] == ConstInterface.C_CMD_CLIPBOARD_WRITE)
							{
								txt = (String)args[1];
								result = executer.clipboardWrite(txt);
							}
							else
								result = executer.clipboardRead();
							break;
						
						case GUIManager.SET_HYPER_ATTRS:
							ctrlId = (int)args[0];    
							String href = (String)args[1];
							String target = (String)args[2];
							executer.setHyperAttrs(ctrlId, href, target);
							break;
						
						case GUIManager.SET_DOC_TITLE:
							executer.setDocTitle((String)args[0]);
							break;
						
						case GUIManager.WIN_LOCATION:
							int funcId = (int)args[0];
							int x = (int)args[1];
							int y = (int)args[2];
							executer.winLocationFunctions(funcId, x, y);
							break;
						
						case GUIManager.SETDOCWALLPAPER:
							executer.setDocWallPaper((String)args[0]);
							break;
						
						case GUIManager.SET_BODY_DEFUALT_CLASS:
							executer.setBodyDefualtClass((String)args[0]);
							break;
						
						case GUIManager.CHANGEFORMCOLOR:
							executer.changeFormColor((String)args[0]);
							break;
						
						case GUIManager.SET_DEFUALT_STYLE:
							ctrlId = (int)args[0];    
							String cssText = (String)args[1];
							bool isIframe = (bool)args[2];
							executer.setDeafultStyle(ctrlId, cssText, isIframe);
							break;
						
						case GUIManager.SETCSSCLASS:
							ctrlId = (int)args[0];    
							String cssClass = (String)args[1];
							executer.setCtrlClass(ctrlId, cssClass);
							break;
						
						// labels and values are string arrays passed as they stand. args[3] is
						// forwarded as the optimize flag.
						case GUIManager.SET_SELECT_OPTIONS:
							ctrlId = (int)args[0];
							String[] labels = (String[])args[1];
							String[] values = (String[])args[2];
							bool optimize = (bool)args[3];
							executer.setOptionsToSelectCtrl(ctrlId, labels, values, optimize);
							break;
						
						// args[2] must be a boxed bool. It is passed to setCtrlValue as saveOld
						// next to the value string.
						case GUIManager.SETVALUE:
							ctrlId = (int)args[0];    
							String value = (String)args[1];
							bool saveOld = (bool)args[2];
							executer.setCtrlValue(ctrlId, value, saveOld);
							break;
						
						case GUIManager.SET_CTRL_INNER_HTML:
							ctrlId = (int)args[0];    
							String html = (String)args[1];
							executer.setCtrlInnerHtml(ctrlId, html);
							break;
						
						case GUIManager.DISPLAY_ROW:
							ctrlId = (int)args[0];    
							bool display = (bool)args[1];
							executer.displyRow(ctrlId, display);
							break;
						
						case GUIManager.SET_RADIO_CHECKED:
							ctrlId = (int)args[0];    
							value = (String)args[1];
							executer.setRadioChecked(ctrlId, value);
							break;
						
						case GUIManager.SET_DEBUG_MODE:
							executer.setDebugMode((int)args[0]);
							break;
						
						case GUIManager.SET_RADIO_FOCUS:
							ctrlId = (int)args[0];    
							value = (String)args[1];
							executer.setRadioFocus(ctrlId, value);
							break;
						
						case GUIManager.WRITE_STATUS:
							executer.writeStatus((String)args[0]);
							break;
						
						case GUIManager.SET_CTRL_PICTURE:
							ctrlId = (int)args[0];    
							String img = (String)args[1];
							executer.setCtrlImage(ctrlId, img);
							break;
						
						case GUIManager.SET_CURSOR:
							string cursor = (string)args[0];
                            executer.setCursor(cursor);
							break;

                        // The script string and the boolean in args[1] go to execGenralJsCommand,
                        // and its return becomes the batch result.
                        case GUIManager.EXEC_JS_COMMAND_CALLED_FROM_CS:
                            string script = (string)args[0];
                            result = executer.execGenralJsCommand(script, (bool)args[1]);
                            break;
						
						case GUIManager.WRITE_TO_MESSAGE_BOX:
							string msg = (string)args[0];
							executer.writeToMessageBox(msg);
							break;
						
						case GUIManager.WRITE_TO_CONTROL:
							ctrlId = (int)args[0];    
							String str =(String)args[1];
							executer.writeToControl(ctrlId, str);
							break;
						
						case GUIManager.GET_MAGIC_TABLE_IDS:							
							String ctrlNameList = (String)args[0];
							String tableNameList = (String)args[1];
							int winNum = (int)args[2];							
							result = executer.getMagicTableIDs(ctrlNameList, tableNameList, winNum);							
							break;
						
						case GUIManager.OPEN_URL_HELP:
							String url = (String)args[0];
							executer.displayUrlHelp(url);
							break;
						
						// Whatever the confirm box returns replaces any earlier result.
						case GUIManager.DISPLAY_CONFIRM_BOX:
							msg = (String)args[0];							
							result = executer.displyConfirmBox(msg);
							break;
						
						case GUIManager.GET_XML:
							result = executer.getXML();
							break;
						
						case GUIManager.IS_RADIO_GROUP_CHECKED:
							ctrlId = (int)args[0];    
							result = executer.isRadioGroupChecked(ctrlId);
							break;
						
						case GUIManager.SET_MIN_MAX_WIN:
							int state = (int)args[0];
							executer.setMinMaxWin(state);
							break;
						
						case GUIManager.GET_WIN_PROP:
							attr = (String)args[0];
							result = executer.getWinProp(attr);
							break;
						
						case GUIManager.GET_CONTROL_PROP:
							ctrlId = (int)args[0];    
							int property = (int)args[1];
							result = executer.getControlProp(ctrlId, property);
							break;
						
						case GUIManager.SET_CURSOR_IN_FIELD:
							ctrlId = (int)args[0];    							
							String action = (String)args[1];
							result = executer.setCursorInField(ctrlId, action);
							break;
						
						case GUIManager.SET_CURSOR_IN_RADIO_FIELD:
							ctrlId = (int)args[0];							
							result = executer.setCursorInRadioField(ctrlId);
							break;
						
						case GUIManager.GET_CONTROL_VALUE:
							ctrlId = (int)args[0];    
							result = executer.getControlValue(ctrlId);
							break;
						
						case GUIManager.GET_RADIO_FOCUSED_IDX:
							ctrlId = (int)args[0];    
							result = executer.getRadioFocusedIdx(ctrlId);
							
							break;
						
						case GUIManager.GET_CSS_CLASS:
							ctrlId = (int)args[0];    
							result = executer.getCtrlCssClass(ctrlId);
							break;
						
						case GUIManager.GET_CSS_STYLE:
							ctrlId = (int)args[0];    
							result = executer.getCtrlCssStyle(ctrlId);
							break;
						
						case GUIManager.GET_FORM_SIZE:
							int propId = (int)args[0]; 
							result = executer.getFormSize(propId);
							break;
						
						case GUIManager.IS_PARKABLE:
							int ctrlIdx = (int)args[0];    
							result = executer.isParkable(ctrlIdx);
							break;
						
						// OPEN_WIN reads thirteen arguments by fixed position, so the sender must
						// keep this exact order.
						case GUIManager.OPEN_WIN:
							int openerNum = (int)args[0];
							int mgdNum = (int)args[1];
							String frame = (String)args[2];
							String winName = (String)args[3];
							String serverUrl = (String)args[4];
							String app = (String)args[5];
                            String contextId = (String)args[6];
							int sessionCount = (int)args[7];
							String xmlData = (String)args[8];
							bool standAlone = (bool)args[9];    
							bool byBatch = (bool)args[10];
                            // args[11] must be a boxed Int64. A boxed int would fail the unbox
                            // even though the value fits.
                            Int64 reqId = (Int64)args[11];
							int recoveryTime = (int)args[12];
							

							executer.openWin(openerNum,mgdNum,frame,winName,serverUrl,app,contextId,sessionCount,xmlData,standAlone,byBatch,reqId,recoveryTime);
							break;
						case GUIManager.SET_PROXY_FORM_PAGE:
							// Only args[1] is read here, and args[0] is ignored.
							string uri = (string)args[1];
							executer.openProxyForm(uri);
							break;
						case GUIManager.OPEN_SERVER_FORM_PAGE:
                            // As with the proxy page, only args[1] is read.
                            uri = (string)args[1];
							executer.openServerForm(uri);
						break;
						// The load-complete checks return their answer as the batch result. The
						// island variant takes the island name first, which shifts the other five
						// arguments by one.
						case GUIManager.IS_LOAD_COMPLETE:
							int newWndNum = (int)args[0];
							bool confirmWait = (bool)args[1];    
							int openerWndNum = (int)args[2];
							String confirmMsg = (String)args[3];
							standAlone = (bool)args[4];
							result = executer.isLoadComplete(newWndNum, confirmWait, openerWndNum, confirmMsg, standAlone);
							break;
						
						case GUIManager.INIT_NEW_WINDOW:
							bool isModal = (bool)args[0];
							newWndNum = (int)args[1];    
							openerWndNum = (int) args[2];
							result = executer.initNewWindow(isModal, newWndNum, openerWndNum);
							break;
						
						case GUIManager.IS_ISLAND_LOAD_COMPLETE:
							String islandId = (String)args[0];       
							newWndNum = (int)args[1];
							confirmWait = (bool)args[2];    
							openerWndNum = (int)args[3];
							confirmMsg = (String)args[4];
							bool getTagList = (bool)args[5];  
							result = executer.isIslandLoadComplete(islandId, newWndNum, confirmWait, openerWndNum, confirmMsg, getTagList);
							break;
						case GUIManager.ALL_ISLAND_LOAD_COMPLETE:
							newWndNum = (int)args[0];
							confirmWait = (bool)args[1];    
							openerWndNum = (int)args[2];
							confirmMsg = (String)args[3];
							result = executer.allIslandsLoadComplete(newWndNum, confirmWait, openerWndNum, confirmMsg);
							break;
						case GUIManager.SET_NUMBER_TO_CONTROL:
							// Expects an int array in args[0] and a boxed char in args[1]; both
							// are passed through unchanged.
							int[] ctrlIds = (int[])args[0];
							char ctrlType = (char)args[1];
							bool addResizeHandler = (bool)args[2];
							executer.setNumberToControl(ctrlIds, ctrlType, addResizeHandler);
							break;
						case GUIManager.OPEN_NEW_BROWSER_WINDOW:
							html = (String)args[0];
							frame = (String)args[1];
							executer.openNewBrowserWindow(html, frame);
						break;
						case GUIManager.GET_PATH_TO_FRAME:
							String pathFrameName = (String)args[0];
							result = executer.getPathToFrame(pathFrameName);
							break;
						case GUIManager.OPEN_NEW_BROWSER_WINDOW_FROM_URL:
                            url = (String)args[0];
                            frameName = (String)args[1];
							winNum = (int)args[2];
							executer.openNewBrowserWindowURL(url, frameName, winNum);
						break;
						case GUIManager.OPEN_NEW_BROWSER_WINDOW_FROM_URL_CTRL:							
							ctrlId = (int)args[0];
							winNum = (int)args[1];
							executer.openNewBrowserWindowURLctrl(ctrlId, winNum);
						break;
						case GUIManager.FRAME_EXISTS:
							frameName = (String)args[0];
							result = executer.frameExists(frameName);
							break;
						case GUIManager.OBTAIN_FOCUS:
							// args[1] is read before args[0]; the order of the two reads changes
							// nothing.
							bool preventFocus = (bool)args[1];
							newWndNum = (int)args[0];
							result = executer.obtainFocus(newWndNum, preventFocus);
							break;
						case GUIManager.GET_WIN_DATA_XML:
							int fromWindowIdx = (int)args[0];
							result = executer.getWinDataXml(fromWindowIdx);
						break;
						case GUIManager.PUSH_CONTROL_TO_CLICK:
                            executer.pushControlToClick((string)args[0], (string)args[1], (string)args[2], (int)args[3]);
						break;
						case GUIManager.SET_CUROSOR_NOW:
							int winIndex = (int) args[0];
							string strCursor = (string) args[1];
							executer.setCursorNow(winIndex, strCursor);
							break;
						case GUIManager.RUN_MAGIC_TIMER:
							int seconds = (int)args[0];
							bool isIdleTimer = (bool) args[1];
							winNum = (int)args[2];
							executer.runMagicTimer(seconds, isIdleTimer, winNum);
							break;
						case GUIManager.ABORT_URL:
							url = (string) args[0];
							winNum = (int) args[1];
							bool nonReversibleExit = (bool)args[2];
							// url, winNum and frameName here reuse locals declared in earlier cases,
							// so their earlier values are simply overwritten.
							frameName = (string)args[3];							
							bool evtSrcHyperText = (bool)args[4];
							executer.abortURL(url, winNum, nonReversibleExit, frameName,evtSrcHyperText);
							break;
						case GUIManager.ABORT_HTML:
							html = (string) args[0];
							winNum = (int) args[1];		
							frameName = (string) args[2];		
							executer.abortHTML(html, winNum, frameName);
							break;
						case GUIManager.ABORT_CLOSE:
							winNum = (int) args[0];							
							result = executer.abortClose(winNum);
							break;
						case GUIManager.GET_FRAME_NAME:
						   winNum = (int) args[0];
						   result = executer.getFrameName(winNum);
						   break;
						case GUIManager.GET_BODY_DIRECTION:
							result = executer.getBodyDirection();
							break;
						case GUIManager.MARK_TEXT:
							ctrlId = (int) args[0];
							int offset = (int) args[1];
							int length = (int) args[2];
							executer.markText(ctrlId, offset, length);
							break;
						// args[0] is the control id and args[1] the mark string, which reach
						// markedTextSet in the order id, mark, maximum length.
						case GUIManager.MARKED_TEXT_SET:
							String mark = (String) args[1];
							ctrlId = (int) args[0];
							maxLength = (int) args[2];
							result = executer.markedTextSet(ctrlId, mark, maxLength);
							break;
						case GUIManager.MARKED_TEXT_GET:
							ctrlId = (int) args[0];
							result = executer.markedTextGet(ctrlId);
							break;
						case GUIManager.CARET_POS_GET:
							ctrlId = (int) args[0];
							result = executer.caretPosGet(ctrlId);
							break;
						case GUIManager.CHANGE_KEYPRESSED:
							ctrlId = (int) args[0];
							string key = (string) args[1];
							result = executer.changeKeyPressed(ctrlId, key);
							break;
						case GUIManager.REPLACE_WIN_URL:
							winNum = (int) args[0];
							url = (string) args[1];
							executer.replaceWinUrl(winNum, url);
							break;
						case GUIManager.GET_COOKIES:
							result = executer.getCookies();
							break;
						case GUIManager.SET_COOKIES:
							// args[0] is not read, and the strings in positions 1 to 6 go to
							// setCookies in that order.
							string username = (string) args[1];
							string password = (string) args[2];
							string domain = (string) args[3];
							string usernameCookie = (string) args[4];
							string passwordCookie = (string) args[5];
							string domainCookie = (string) args[6];
							
							executer.setCookies(username, password, domain, usernameCookie, passwordCookie, domainCookie);
							break;
						
						
					}						
				}			
			}
			catch (Exception ee){
				// Only a JSException is rethrown, after being logged with its stack trace, so the
				// caller sees script failures. Any other exception is logged and swallowed: later
				// commands in the batch do not run, and the method returns whatever result was set
				// before the failure.
				JSException js = ee as JSException;
				if (js == null){
					cm.writeErrorToLog("in GUICommands execCs error executing command " + ee.Message, ee);				
				}
				else {
					cm.writeErrorToLog("in GUICommands JSExecption encountered: "+ js.Message+";"+js.StackTrace, null);
					throw;
				}			
			}
				
			// A null or DBNull.Value result, including a batch with no query command, comes back
			// as an empty string. The method therefore returns null only by throwing.
			if (result != null && !result.Equals(DBNull.Value))			
				return result;				
		
			return "";	
		}
		
		
		/// <summary>
		/// Returns the live list, not a copy. Changes made through it alter the queue that execCs
		/// and execCommands use.
		/// </summary>
		public ArrayList getCSCommands()
		{
			return CSCommands;
		}
		
        
       
    }    
}
