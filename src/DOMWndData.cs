/*
 * Wraps one browser window of the client's MSHTML DOM and carries out GUI commands against it. It
 * resolves control names to DOM elements, changes their values, styles and selection, and reads
 * them back. It also opens and initializes child windows and frames, polls them until their page
 * data is loaded, and runs timers, cursors, cookies, the clipboard and window closing or aborting.
 * getCtrlIds must run first: it fills ctrlNamesList and sizes the MagicCtrls and MagicStyles
 * caches, which every control-id method indexes by id minus one. Instances reach each other's
 * windows through guiManager's window array, and the current window always comes from getWinRef,
 * which may re-verify and replace a stale COM reference.
 */
using System;
using System.Web;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Win32;
using mshtml;
using System.Collections.Specialized;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Net;



namespace browserClient
{
	internal class DOMWndData
	{
        /// <summary>
        /// Set to false by openWin when an already open window or a target frame is reused, and
        /// back to true by initNewWindow; callers read it through getDoNullify.
        /// </summary>
        bool doNullify = true;
        /// <summary>
        /// Id of the setInterval timer that polls for a window being opened; -1 means no polling
        /// timer is running. openWin starts it and clearOpenWinTimer clears it back to -1.
        /// </summary>
        int newWinInterval = -1;
        /// <summary>
        /// Set to false by initNumbering when a child window is numbered.
        /// </summary>
        bool isLoaded = true;
        /// <summary>
        /// Three-state value kept in guiManager: whether the main window's top document can be
        /// read. The constructor of window 0 resets it to unknown and getSafeTop resolves it on
        /// first use.
        /// </summary>
        private const int SAFE_TOP_UNKNOWN = 0;
        private const int SAFE_TOP_YES = 1;
        private const int SAFE_TOP_NO = 2;
		/// <summary>
		/// One slot per name passed to getCtrlIds, indexed by control id minus one. A slot holds
		/// one IHTMLElement, an ArrayList of elements for a radio group, or null until the first
		/// lookup.
		/// </summary>
		object [] MagicCtrls;
		/// <summary>
		/// Parallel to MagicCtrls: the IHTMLStyle of the cached element, or an ArrayList of styles
		/// in the same order as the radio group list.
		/// </summary>
		object [] MagicStyles;
		/// <summary>
		/// Direction codes returned by getDirection; getDirectionValue uses -1 for "no explicit
		/// direction".
		/// </summary>
		protected internal const int DIR_LTR = 0;
		protected internal const int DIR_RTL = 1;

		/// <summary>
		/// Window given at construction. It is the window used for number 0, the host of the
		/// newWinRef script property, and the opener of the error window.
		/// </summary>
		IHTMLWindow2 mainWnd;
		/// <summary>
		/// Window opened in standalone mode. openWin stores it on the opener instance and
		/// isLoadComplete polls it, then clears it once its document is complete.
		/// </summary>
		private IHTMLWindow2 standAloneWin;

        /// <summary>
        /// Backing field of currWin. getWinRef may replace it with a recovered reference, so reads
        /// go through the getter.
        /// </summary>
        IHTMLWindow2 currWin__NEVER_ACCESS_DIRECTLY_USE_SETTER_GETTER;
        /// <summary>
        /// Reading runs getWinRef, which can probe and recover the reference. Writing stores the
        /// value without resetting the verified flag.
        /// </summary>
        private IHTMLWindow2 currWin
        {
            get
            {
                return this.getWinRef();
            }
            set
            {
                this.currWin__NEVER_ACCESS_DIRECTLY_USE_SETTER_GETTER = value;
            }
        }

        /// <summary>
        /// Names from the last getCtrlIds call; entry i belongs to control id i+1. getCtrlIdx also
        /// uses it to recognize registered tables by their id.
        /// </summary>
        String[] ctrlNamesList;
        /// <summary>
        /// Border-highlight data per registered table, created on demand by getTableDiv and indexed
        /// like ctrlNamesList.
        /// </summary>
        TableDivs[] tablesDivArr;
		/// <summary>
		/// When greater than zero, setNumberToControl checks each control's HTML type and alerts on
		/// a mismatch.
		/// </summary>
		int debugMode;
		bool isFrameSet;
		bool isFrame;
		GUICmdsCollection commands;
		GUIManager guiManager;
		ClientManager clientManager;
		int winNum;
		bool isModal;
		/// <summary>
		/// Instance that numbered this window in initNumbering. getOpenerByNumber and
		/// getModalParent follow this chain.
		/// </summary>
		DOMWndData logicalOpener;
		bool isNumberingDone;
        /// <summary>
        /// Set to true whenever pushControlToClick adds an entry.
        /// </summary>
        bool controlToClickBegin = false;
        /// <summary>
        /// Queue of controlDetails entries. A null entry at the tail blocks further pushes.
        /// </summary>
        ArrayList controlToClick = new ArrayList();
		/// <summary>
		/// Cursor handle returned by SetCursor. The "default" cursor form restores it.
		/// </summary>
		int prevCursor;
		/// <summary>
		/// Set by abortHTML. closeDOMReferences deletes the window's timers when it is set.
		/// </summary>
		bool abortFlag;
		/// <summary>
		/// Set while a window is being aborted. getCtrlById skips its missing-control alert while
		/// it is true.
		/// </summary>
		bool isAborting;
		/// <summary>
		/// Interval ids registered by runMagicTimer. deleteTimers clears them on the current
		/// window.
		/// </summary>
		protected internal ArrayList Timers = new ArrayList();
        /// <summary>
        /// abortClose closes the window only while this is true. openNewBrowserWindowURL sets it to
        /// false when a URL targets an already registered window.
        /// </summary>
        bool canCloseWin = true;
        bool inOpenWinTimer = false;
        /// <summary>
        /// getWinRef probes the window reference once and then skips probing until resetVerify
        /// clears this flag.
        /// </summary>
        bool verified = false;
        /// <summary>
        /// Lets abortClose close a frame even on engines below major version 7; it is set by
        /// setMagicEventAbortWin.
        /// </summary>
        bool MagicEventAbortWin = false;
        /// <summary>
        /// Set by abortClose when controls were released or when the release was deferred; read
        /// through isAlreadyRelease.
        /// </summary>
        bool AlreadyRelease = false;           

		/// <summary>
		/// Builds the command collection bound to guiManager. The current window stays unset until
		/// getCtrlIds, getXML or setWinRef supply it.
		/// </summary>
		public DOMWndData(IHTMLWindow2 mainWnd, GUIManager guiManager, ClientManager cm, int wndNum)
		{
			winNum = wndNum;
			this.mainWnd = mainWnd;
			this.guiManager = guiManager;
			clientManager = cm;
			commands = new GUICmdsCollection(guiManager);
			// Creating window 0 makes getSafeTop re-probe whether the top document is readable.
			if (winNum == 0)
				guiManager.setMainTopSafe(SAFE_TOP_UNKNOWN);            
		}

		/// <summary>
		/// Registers the control names for this window and returns their 1-based ids, each followed
		/// by COM_DELIMITER; for example, three names give "1", D, "2", D, "3", D. Empty or blank
		/// input returns "" and leaves the earlier caches untouched. A non-empty call discards
		/// every cached element, style and table highlight.
		/// </summary>
		protected internal virtual string getCtrlIds(string ctrlNames)
		{
			if (ctrlNames == null ||(ctrlNames.Trim()).Length == 0)
			{
				return "";
			}
			ctrlNamesList = XMLparser.tokenize(ctrlNames, ConstInterface.COM_DELIMITER);
			tablesDivArr = new TableDivs[ctrlNamesList.Length];
			MagicCtrls = new object[ctrlNamesList.Length];
			MagicStyles = new object[ctrlNamesList.Length];
			for (int i = 0; i < ctrlNamesList.Length; i++)
			{
				MagicCtrls[i] = null;
				MagicStyles[i] = null;
			}

			// A window with no reference yet takes the main window when it is number 0, otherwise
			// the window registered in guiManager under its number.
			if (currWin == null)
			{
				currWin = getWin(winNum);
			}
			StringBuilder ctrlsNumbers = new StringBuilder();
			for (int i = 0; i < ctrlNamesList.Length; i++)
			{
				ctrlsNumbers.Append(i + 1);
				ctrlsNumbers.Append(ConstInterface.COM_DELIMITER);
			}
            // After registration, mouse handlers are attached to the fixed toolbar elements and
            // the page script's addProcessingToNonMagicCtrls function is run in the window.
            setMouseMove2VCR_EDIT();
            execGenralJsCommand("addProcessingToNonMagicCtrls();", false);
			return ctrlsNumbers.ToString();
		}

		/// <summary>
		/// Returns the DOM element for 1-based control id ctrlIdx, and for a radio group the member
		/// at zero-based internalIdx. The first call scans the document and caches the result in
		/// MagicCtrls and MagicStyles. It returns null when the control is missing (with an alert
		/// unless aborting) or when internalIdx is out of range.
		/// </summary>
		private IHTMLElement getCtrlById(int ctrlIdx, int internalIdx)
		{
			IHTMLElementCollection allCollection = null;
			IHTMLElement ctrlFound = null;
			int index = 0;
			bool stop = false;
			bool init = false;			
			// An empty slot means the control was never looked up, so a document scan is needed.
			if (MagicCtrls[ctrlIdx - 1] == null)
			{
				init = true;
			}
			else 
			{
				// A cached entry is probed by reading the id of the element. Any exception, for
				// example from a reference to a discarded document, forces a new scan.
				try
				{
					object allCtrls = MagicCtrls[ctrlIdx - 1];
					ctrlFound = allCtrls as IHTMLElement;
					if (ctrlFound == null && allCtrls is ArrayList && ((ArrayList)allCtrls).Count > 0)
					{
						ctrlFound = ((ArrayList)allCtrls)[0] as IHTMLElement;
					}
					if (ctrlFound != null)
					{
						ctrlFound = MagicCtrls[ctrlIdx - 1] as IHTMLElement;
						String id = ctrlFound.id;
					}
					else
					{
						init = true;
					}
				}
				catch (Exception e)
				{
					init = true;
				}
			}
			if (init)
			{
				allCollection = currWin.document.all;
				do 
				{
					// document.all.item(name, index) returns the index-th element carrying that
					// name or id, or null past the last one.
					ctrlFound = allCollection.item(ctrlNamesList[ctrlIdx - 1], index) as IHTMLElement;
					if (ctrlFound != null)
					{
						// Only an exact match on the name attribute or the id is accepted. A
						// non-matching hit moves on to the next index, and the "continue"
						// re-enters the loop because stop is still false.
						if (!checkNameId(ctrlFound, ctrlNamesList[ctrlIdx - 1]))
						{
							index++;
							continue;
						}
						else
						{
							index = 0;
						}
						// A radio input starts a group: every following exact match is collected.
						// With three radios named alike, the slot becomes an ArrayList of three
						// and getCtrlById(id, 2) returns the third.
						if (ctrlFound is IHTMLInputElement && ((IHTMLInputElement)ctrlFound).type != null && ((IHTMLInputElement)ctrlFound).type.Equals("radio"))
						{
							int internalIndex = 1;
							ArrayList internalListRadio = new ArrayList();
							ArrayList internalListRadioStyles = new ArrayList();
							do 
							{
								if (!checkNameId(ctrlFound, ctrlNamesList[ctrlIdx - 1]))
								{
									ctrlFound = allCollection.item(ctrlNamesList[ctrlIdx - 1], internalIndex) as IHTMLElement;
									internalIndex++;
								}
								else
								{
									internalListRadio.Add(ctrlFound);
									internalListRadioStyles.Add(ctrlFound.style);
									ctrlFound = allCollection.item(ctrlNamesList[ctrlIdx - 1], internalIndex) as IHTMLElement;
									internalIndex++;
								}
							} while(ctrlFound != null);
							MagicCtrls[ctrlIdx - 1] = internalListRadio;
							MagicStyles[ctrlIdx - 1] = internalListRadioStyles;
						}
						else
						{
							MagicCtrls[ctrlIdx - 1] = ctrlFound;
							MagicStyles[ctrlIdx - 1] = ctrlFound.style;
						}
					}					
					// One pass is enough: either a match was cached or the collection ran out and
					// the slot stays null.
					stop = true;
				} while(!stop);
			}
			object foundCtrl = MagicCtrls[ctrlIdx - 1];
			// A control still missing after the scan is reported in an alert, unless an abort is
			// in progress, and null is returned.
			if (foundCtrl == null)
			{
				if (!isAborting)
				{
					abortOnError("the control " + ctrlNamesList[ctrlIdx - 1] + " does not exist in HTML file");
				}
			}
			else if (foundCtrl is ArrayList)
			{
				// For a group, internalIdx must be below the group size. For a single element only
				// index 0 is valid.
				if (internalIdx < ((ArrayList)foundCtrl).Count)
				{
					ctrlFound = ((ArrayList)foundCtrl)[internalIdx] as IHTMLElement;
				}
				else
				{
					ctrlFound = null;
				}
			}
			else if (internalIdx == 0)
			{
				ctrlFound = foundCtrl as IHTMLElement;
			}
			else
			{
				ctrlFound = null;
			}
			return ctrlFound;
		}

        /// <summary>
        /// Exact, case-sensitive comparison against the name attribute first, then against the id.
        /// </summary>
        private bool checkNameId(IHTMLElement currElement, String checkedName)
        {
            String name = currElement.getAttribute("name", 0) as String;
            if (name != null && name.Equals(checkedName))
                return true;
            String id = currElement.id;
            if (id != null && id.Equals(checkedName))
                return true;
            return false;
        }

		/// <summary>
		/// Calls getCtrlById only to make sure the caches are filled, then reads the matching style
		/// from MagicStyles with the same index rules: a group member by position, a single style
		/// only at index 0, otherwise null.
		/// </summary>
		private IHTMLStyle getStyleById(int ctrlId, int internalIdx)
		{
			IHTMLStyle htmStyle = null;
			IHTMLElement ctrl = getCtrlById(ctrlId, 0);
			object styles = MagicStyles[ctrlId - 1];
			if (styles != null && styles is ArrayList)
			{
				if (internalIdx < ((ArrayList)styles).Count)
				{
					htmStyle = ((ArrayList)styles)[internalIdx] as IHTMLStyle;
				}
				else
				{
					htmStyle = null;
				}
			}
			else if (internalIdx == 0)
			{
				htmStyle = styles as IHTMLStyle;
			}
			else
			{
				htmStyle = null;
			}
			return htmStyle;
		}

		/// <summary>
		/// Zero-based position of ctrlName in ctrlNamesList, or -1 for a null, empty or
		/// unregistered name. It lets GetParentMGTable and updateBordersVisibility map a table's id
		/// to its tablesDivArr slot.
		/// </summary>
		private int getCtrlIdx(string ctrlName)
		{
            if (!String.IsNullOrEmpty(ctrlName))
			{
				for (int i = 0; i < ctrlNamesList.Length; i++)
				{                    
					if (ctrlName.Equals(ctrlNamesList[i]))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Highlights the table row that contains the control by placing four border divs, named
		/// mg_&lt;tableId&gt;_left, _top, _right and _bottom, along the row edges. Nothing is drawn
		/// when the control is not inside a registered table, when any of the four divs is missing,
		/// or when forceSameRow is set and the row differs from the last one drawn.
		/// </summary>
		protected internal virtual void selectRow(int ctrlId, bool forceSameRow)
		{
            IHTMLElement row = null;
            IHTMLElement table = null;
            int pad = 0;
            int tableBorderWidth = -1;
            int rowLeft, rowTop, rowHeight, rowWidth;
            IHTMLElement ctrl = getCtrlById(ctrlId, 0);
            TableDivs tableDiv = null;
            int tableDivLeftOALogicalDirAdj = 0;
            int direction;
            if (ctrl != null)
            {
                // Yields the enclosing registered table, the row of that table holding the
                // control, and the table's index in ctrlNamesList.
                object[] tblInfo = GetParentMGTable(ctrl);
                if (tblInfo[0] != null && tblInfo[1] != null)
                {
                    table = (IHTMLElement)tblInfo[0];
                    row = (IHTMLElement)tblInfo[1];
                    int idx = (int)tblInfo[2];

                    tableDiv = getTableDiv(table, idx);
                    bool update = false;
                    if (forceSameRow && row != tableDiv.lastTableRow
                        || tableDiv.left == null
                        || tableDiv.top == null
                        || tableDiv.right == null
                        || tableDiv.bottom == null)
                    {
                        update = true;
                    }
                    if (!update) //we have to highlight a new row
                    {
                        direction = getDirection(ctrl, false);
                        // In right-to-left layout every left offset is shifted by the table width.
                        // With a 400px table and a 1px border, left.left becomes 1 - 400 = -399px.
                        if (direction == DOMWndData.DIR_RTL)
                            tableDivLeftOALogicalDirAdj = table.offsetWidth;
                        rowTop = row.offsetTop;
                        rowLeft = row.offsetLeft;
                        rowHeight = row.offsetHeight;
                        rowWidth = row.offsetWidth;
                        tableDiv.lastTableRow = row;

                        // The table's border attribute gives the first padding guess; a
                        // non-numeric value leaves it at 0.
                        String bWidth = table.getAttribute("border", 0) as String;
                        if (bWidth != null)
                        {
                            try
                            {
                                pad = int.Parse(bWidth);
                            }
                            catch (FormatException fe)
                            {
                            }
                        }

                        // A visible computed left border overrides that guess with its pixel
                        // width. SizeToNum throws FormatException for values such as "medium",
                        // which keeps the previous value.
                        IHTMLCurrentStyle currentStyle = ((IHTMLElement2)table).currentStyle;
                        if (currentStyle != null && currentStyle.borderLeftStyle != null && !currentStyle.borderLeftStyle.Equals("none"))
                        {
                            String borderWidth = currentStyle.borderLeftWidth as String;
                            if (borderWidth != null)
                            {
                                try
                                {
                                    int borderSize = -1;
                                    borderSize = SizeToNum(borderWidth);
                                    if (borderSize != -1)
                                        pad = borderSize;
                                }
                                catch (FormatException fe)
                                {
                                }
                            }
                        }

                        // An inline left border width takes priority for the horizontal offset;
                        // without one, tableBorderWidth falls back to pad.
                        IHTMLStyle htmlStyle = table.style;
                        if (htmlStyle != null && htmlStyle.borderLeftStyle != null && !htmlStyle.borderLeftStyle.Equals("none"))
                        {
                            String borderWidth = htmlStyle.borderLeftWidth as String;
                            if (borderWidth != null)
                            {
                                try
                                {
                                    tableBorderWidth = SizeToNum(borderWidth);
                                }
                                catch (FormatException fe)
                                {
                                }
                            }
                        }
                        if (tableBorderWidth == -1)
                            tableBorderWidth = pad;

                        // Example for a row at top 20, height 18, width 300 with a 1px border in
                        // left-to-right layout: all four divs get top 20px except bottom at 20 +
                        // 18 - 3 = 35px; left, top and bottom get left 1px; right gets 1 + 300 - 2
                        // = 299px.
                        tableDiv.left.top = "" + rowTop + "px";
                        tableDiv.top.top = "" + rowTop + "px";
                        tableDiv.right.top = "" + rowTop + "px";
                        tableDiv.top.width = "" + rowWidth + "px";
                        tableDiv.bottom.width = "" + rowWidth + "px";
                        tableDiv.left.height = "" + rowHeight + "px";
                        tableDiv.right.height = "" + rowHeight + "px";
                        tableDiv.bottom.top = "" + (rowHeight + rowTop - 3) + "px";
                        tableDiv.right.left = "" + ((tableBorderWidth + rowWidth) - 2 - tableDivLeftOALogicalDirAdj) + "px";
                        tableDiv.left.left = "" + (tableBorderWidth - tableDivLeftOALogicalDirAdj) + "px";
                        tableDiv.top.left = "" + (tableBorderWidth - tableDivLeftOALogicalDirAdj) + "px";
                        tableDiv.bottom.left = "" + (tableBorderWidth - tableDivLeftOALogicalDirAdj) + "px";
                    }
                }
            }
		}

        /// <summary>
        /// Finds the text direction that applies to an element by climbing its ancestors, starting
        /// at the element itself only when checkCurrent is set. The first non-table ancestor with
        /// an explicit direction decides. The first table met is passed over. A later table
        /// supplies a fallback: its own direction, or left-to-right if it sets none. The fallback
        /// is used only when no non-table ancestor decides.
        /// </summary>
        private int getDirection(IHTMLElement element, bool checkCurrent)
        {
            bool isDirectionFound = false;
            int direction = DIR_LTR;
            int directionTbl = -1;
            bool isTable = false;
            IHTMLElement current = null;

            if (element != null)
            {
                if (checkCurrent)
                    current = element;
                else
                    current = element.parentElement;
            }

            // For example, a control inside a table inside a div with dir="rtl" returns DIR_RTL:
            // the table is passed over and the div decides.
            while (current != null && !isDirectionFound)
            {
                if (current is IHTMLTable)
                {
                    if (isTable)
                    {
                        if (directionTbl == -1)
                        {
                            int dirValue = getDirectionValue(current);
                            directionTbl = (dirValue != -1)? dirValue : direction;
                        }
                    }
                    else
                    {
                        isTable = true;
                    }
                }
                else
                {
                    int dirValue = getDirectionValue(current);
                    if (dirValue != -1)
                    {
                        isDirectionFound = true;
                        direction = dirValue;
                    }                    
                }
               
                if (!isDirectionFound)
                    current = current.parentElement;                
            }
            // A directionTbl of -1 means no second table was met, and the default DIR_LTR stays.
            if (!isDirectionFound && directionTbl >= 0)
                direction = directionTbl;

            return direction;
        }

        /// <summary>
        /// Returns DIR_LTR or DIR_RTL from the inline CSS direction, falling back to the dir
        /// attribute, or -1 when neither is set.
        /// </summary>
        private int getDirectionValue(IHTMLElement elmnt)
        {
            bool found = false;
            int direction= -1;
            // Any non-empty inline direction counts as found. A value other than "ltr" or "rtl",
            // such as "inherit", returns -1 without consulting the dir attribute.
            IHTMLStyle2 tableStyle = elmnt.style as IHTMLStyle2;
            if (tableStyle != null)
            {
                String dir = tableStyle.direction;                
                if ( dir != null && dir.Length > 0)
                {
                    found = true;
                    if (dir.Equals("ltr"))
                        direction = DIR_LTR;
                    else if (dir.Equals("rtl"))
                        direction = DIR_RTL;
                }
            }
            if (!found)
            {
                String dir = ((IHTMLElement2)elmnt).dir;
                if (dir != null && dir.Length > 0)
                {
                    if (dir.Equals("ltr"))
                        direction = DIR_LTR;
                    else if (dir.Equals("rtl"))
                        direction = DIR_RTL;
                }
            }
            return direction;

        }

		/// <summary>
		/// Returns the cached highlight record for the table at tableIdx, creating it on first use
		/// from the four elements named mg_&lt;tableId&gt;_&lt;side&gt;. Missing elements leave
		/// their style null, and the record is cached as it is and not looked up again.
		/// </summary>
		private TableDivs getTableDiv(IHTMLElement table, int tableIdx)
		{
            TableDivs tableDiv = tablesDivArr[tableIdx];
            String tableId = null;

            if (tableDiv == null)
            {
                tableDiv = new TableDivs();
                tablesDivArr[tableIdx] = tableDiv;

                tableId = table.id;

                IHTMLElement divCtrl = getCtrlByName("mg_" + tableId + "_left");
                if (divCtrl != null)
                    tableDiv.left = divCtrl.style;

                divCtrl = getCtrlByName("mg_" + tableId + "_top");
                if (divCtrl != null)
                    tableDiv.top = divCtrl.style;

                divCtrl = getCtrlByName("mg_" + tableId + "_right");
                if (divCtrl != null)
                    tableDiv.right = divCtrl.style;

                divCtrl = getCtrlByName("mg_" + tableId + "_bottom");
                if (divCtrl != null)
                    tableDiv.bottom = divCtrl.style;
            }
			return tableDiv;
		}

		/// <summary>
		/// First element in document.all whose name or id equals name, or null.
		/// </summary>
		private IHTMLElement getCtrlByName(string name)
		{
			IHTMLElement ctrl = currWin.document.all.item(name, 0) as IHTMLElement;
			return ctrl;
		}

		/// <summary>
		/// Climbs from the element's parent until an ancestor's id is a registered control name. It
		/// returns that ancestor, the last table row passed on the way (the row directly inside it)
		/// and its ctrlNamesList index. When no registered ancestor exists, slots 0 and 2 stay
		/// null.
		/// </summary>
		private object[] GetParentMGTable(IHTMLElement current)
		{
			object[] infoArr = new object[3];
			IHTMLTableRow row = null;
            int idx = -1;
			bool stop = false;
			IHTMLElement parent = current.parentElement;
			while (!stop && parent != null)
			{
				// Rows overwrite slot 1 as the climb goes up, so nested tables leave the outermost
				// row below the registered ancestor.
				row = parent as IHTMLTableRow;
				if (row != null)
				{
					infoArr[1] = parent;
				}
				else
				{
					idx = getCtrlIdx(parent.id);
					if (idx >= 0)
					{
						infoArr[0] = parent;
						infoArr[2] = idx;
						stop = true;
					}
				}
				if (!stop)
				{
					row = null;
					parent = parent.parentElement;
				}
			}
			return infoArr;
		}

		/// <summary>
		/// Expects the control to exist, because the result of getCtrlById is cast and focused
		/// without a null check.
		/// </summary>
		protected internal virtual void focus(int ctrlId)
		{
			IHTMLElement ctrl  = getCtrlById(ctrlId, 0);
			((IHTMLElement2)ctrl).focus();
		}

		/// <summary>
		/// Selects the text of input elements only; text areas and other elements are left alone.
		/// </summary>
		protected internal virtual void select(int ctrlId)
		{
			IHTMLElement ctrl  = getCtrlById(ctrlId, 0);
			IHTMLInputElement inputCtrl = ctrl as IHTMLInputElement;
			if (inputCtrl != null)
			{
				inputCtrl.select();
			}
		}

		/// <summary>
		/// Clears a text selection by assigning the value away and back, which keeps the text
		/// unchanged.
		/// </summary>
		protected internal virtual void unSelect(int ctrlId)
		{
			IHTMLElement ctrl = getCtrlById(ctrlId, 0);
			IHTMLInputElement inputCtrl = ctrl as IHTMLInputElement;
			if (inputCtrl != null)
			{
				String tempVal = inputCtrl.value;
				inputCtrl.value = "";
				inputCtrl.value = tempVal;
			}                       
		}

		/// <summary>
		/// Applies the colours to every member of a radio group, or to the single control.
		/// </summary>
		protected internal virtual void changeCtrlColor(int ctrlIdx, string fgColor, string bgColor)
		{
			IHTMLStyle htmlStyle = null;
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				htmlStyle = getStyleById(ctrlIdx, i);
                if (htmlStyle != null)
				{
					htmlStyle.color = fgColor;
					htmlStyle.backgroundColor = bgColor;
				}
			}       
		}

		/// <summary>
		/// Number of members of a radio group, or 1 for a single control. A missing control also
		/// yields 1, because its null slot is not an ArrayList.
		/// </summary>
		private int getBrothersCount(int ctrlId)
		{
			// The lookup fills MagicCtrls before the slot is inspected.
			getCtrlById(ctrlId, 0);
			if (MagicCtrls[ctrlId - 1] is ArrayList)
			{
				return ((ArrayList)MagicCtrls[ctrlId - 1]).Count;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Changes only the first element; setRadioVisibility covers every member of a group.
		/// </summary>
		protected internal virtual void setCtrlVisibility(int ctrlIdx, bool visible)
		{
			IHTMLStyle htmlStyle = getStyleById(ctrlIdx, 0);
            if (htmlStyle != null)
			{
				htmlStyle.visibility = visible ? "visible" : "hidden";
			}
		}

		/// <summary>
		/// Expects the control to be a registered table, so its own id maps to the same TableDivs
		/// record that selectRow uses. The four border divs receive the given CSS visibility value.
		/// </summary>
		protected internal virtual void updateBordersVisibility(int ctrlIdx, String visible)
		{
			IHTMLElement ctrl  = getCtrlById(ctrlIdx, 0);
			TableDivs tableDiv = getTableDiv(ctrl, getCtrlIdx(ctrl.id));
			if (tableDiv != null)
			{
				tableDiv.top.visibility = visible;
				tableDiv.bottom.visibility = visible;
				tableDiv.left.visibility = visible;
				tableDiv.right.visibility = visible;
			}
		}
		/// <summary>
		/// Sets the raw CSS visibility string on every member of the group.
		/// </summary>
		protected internal virtual void setRadioVisibility(int ctrlIdx, string visible)
		{
			IHTMLStyle htmlStyle = null;
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				htmlStyle = getStyleById(ctrlIdx, i);
                if (htmlStyle != null)
				{
					htmlStyle.visibility = visible;
				}
			}
		}

		/// <summary>
		/// Sets the disabled property through IHTMLElement3 on every member of the group.
		/// </summary>
		protected internal virtual void setCtrlDisable(int ctrlIdx, bool disVal)
		{
			IHTMLElement3 ctrl = null;
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				ctrl = getCtrlById(ctrlIdx, i) as IHTMLElement3;
				if (ctrl != null)
				{
					ctrl.disabled = disVal;
				}
			}
		}

		/// <summary>
		/// Sets a boolean DOM attribute on the first element only.
		/// </summary>
		protected internal virtual void setBoolAttr(int ctrlIdx, string attrName, bool attrVal)
		{
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			if (ctrl != null)
			{
				ctrl.setAttribute(attrName, attrVal, 0);
			}
		}

		/// <summary>
		/// An empty posType leaves the CSS position property unchanged. posLocation is then set on
		/// the style as an attribute; for example ("absolute", "left", 40) sets the position to
		/// absolute and the left attribute to 40.
		/// </summary>
		protected internal virtual void setPositionAttr(int ctrlIdx, string posType, string posLocation, int val)
		{
			if (posType.Length > 0)
			{
				IHTMLStyle2 ctrlStyle = getStyleById(ctrlIdx, 0) as IHTMLStyle2;
                if (ctrlStyle != null)
				{
					ctrlStyle.position = posType;
				}
			}
			IHTMLStyle ctrl = getStyleById(ctrlIdx, 0);
			if (ctrl != null)
			{
				ctrl.setAttribute(posLocation, val, 0);
			}
		}

		/// <summary>
		/// The tooltip becomes the title attribute of every member of the group.
		/// </summary>
		protected internal virtual void setCtrlTooltip(int CtrlIdx, string tooltip)
		{
			IHTMLElement ctrl =null;
			int numberOfBrothers = getBrothersCount(CtrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				ctrl = getCtrlById(CtrlIdx, i);
				if (ctrl != null)
				{
					ctrl.title = tooltip;
				}
			}
		}

		/// <summary>
		/// Searches the frames of the current document for an element whose id, or else whose name
		/// attribute, equals frameName, and sets its title. Any exception ends the search and is
		/// written to the log.
		/// </summary>
		protected internal virtual void setIframeToolTip(string frameName, string tooltip)
		{
			try
			{
				FramesCollection frames = currWin.document.frames;
				for (int i = 0; i < ((IHTMLFramesCollection2)frames).length; i++)
				{
					object pvarIndex = i;
					IHTMLWindow4 frm = ((IHTMLFramesCollection2)frames).item(ref pvarIndex) as IHTMLWindow4;
					if (frm != null)
					{
						IHTMLElement htmlElemnt = frm.frameElement as IHTMLElement;
						if (htmlElemnt != null)
						{
							if ((htmlElemnt.id != null && htmlElemnt.id.Equals(frameName)) || ((string)htmlElemnt.getAttribute("name", 0)).Equals(frameName))
							{
								htmlElemnt.title = tooltip;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				clientManager.writeQcToLog("in DOMWndData.setIframeToolTip(): " + e.Message);
			}
		}

		/// <summary>
		/// Expects the control to exist; there is no null check before setAttribute.
		/// </summary>
		protected internal virtual void setSimpleStringAtt(int ctrlIdx, string attrName , string attrVal)
		{
			IHTMLElement ctrl  = getCtrlById(ctrlIdx, 0);
			ctrl.setAttribute(attrName, attrVal, 0);
		}

		/// <summary>
		/// Sets the number of visible rows of a select element; other element types are ignored.
		/// </summary>
		protected internal virtual void setSelectionRow(int ctrlIdx, int size)
		{
			IHTMLSelectElement selectCtrl = getCtrlById(ctrlIdx, 0) as IHTMLSelectElement;
			if (selectCtrl != null)
			{
				selectCtrl.size = size;
			}
		}

		/// <summary>
		/// Expects the control to exist; the maxlength attribute is set directly.
		/// </summary>
		protected internal virtual void setMaxLength(int ctrlIdx, int lengthVal)
		{
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			ctrl.setAttribute("maxlength", lengthVal, 0);
		}

		/// <summary>
		/// Writes both href and target, so an empty target replaces any earlier one.
		/// </summary>
		protected internal virtual void setHyperAttrs(int ctrlIdx, string href, string target)
		{
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			if (ctrl != null)
			{
				ctrl.setAttribute("href", href, 0);
				ctrl.setAttribute("target", target, 0);
			}
		}

		protected internal virtual void setDocTitle(string title)
		{
			currWin.document.title = title;
		}

		/// <summary>
		/// Moves or resizes the window according to funcId. A missing or closed window, or an
		/// unknown funcId, does nothing.
		/// </summary>
		protected internal virtual void winLocationFunctions(int funcId, int x, int y)
		{
            IHTMLWindow2 win = getWinRef();
			if (win == null || win.closed)
			{
				return;
			}
			switch (funcId)
			{
                case ConstInterface.CS_WND_LOC_MOVETO:
                    win.moveTo(x, y);
					break;
                case ConstInterface.CS_WND_LOC_MOVEBY:
                    win.moveBy(x, y);
					break;
                case ConstInterface.CS_WND_LOC_RESIZETO:
                    win.resizeTo(x, y);
					break;
                case ConstInterface.CS_WND_LOC_RESIZEBY:
                    win.resizeBy(x, y);
					break;
			}
		}

		/// <summary>
		/// Sets the background image of the body element.
		/// </summary>
		protected internal virtual void setDocWallPaper(string val)
		{
			((IHTMLBodyElement)currWin.document.body).background = val;
		}

		/// <summary>
		/// Sets the CSS class of the document body.
		/// </summary>
		protected internal virtual void setBodyDefualtClass(string val)
		{
			currWin.document.body.className = val;
		}
       
		/// <summary>
		/// Sets the background colour of the body element.
		/// </summary>
		protected internal virtual void changeFormColor(string val)
		{			
            ((IHTMLBodyElement)currWin.document.body).bgColor = val;
		}

		/// <summary>
		/// Replaces the whole inline cssText of every member of the group, dropping inline rules
		/// not contained in val.
		/// </summary>
		protected internal virtual void setDeafultStyle(int ctrlIdx, string val, bool isIFRAME)
		{
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				IHTMLStyle ctrlStyle = getStyleById(ctrlIdx, i);
                if (ctrlStyle != null)
				{
					ctrlStyle.cssText = val;
				}
			}
		}
		/// <summary>
		/// Sets the CSS class of every member of the group.
		/// </summary>
		protected internal virtual void setCtrlClass(int ctrlIdx, string val)
		{
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				IHTMLElement ctrl = getCtrlById(ctrlIdx, i);
                if (ctrl != null)
				{
					ctrl.className = val;
				}
			}
		}

		/// <summary>
		/// Rebuilds a select element's options from two lists. Negative entries come first with
		/// values -1, -2 and so on, then positive entries with values 0, 1 and so on. For negative
		/// ["A", "B"] and positive ["X"], the options are A=-1, B=-2, X=0.
		/// </summary>
		protected internal virtual void setOptionsToSelectCtrl(int ctrlIdx, string[] negativeText, string[] positiveText, bool optimize)
		{
		    StringBuilder sb = new StringBuilder();
            IHTMLSelectElement ctrl = getCtrlById(ctrlIdx, 0) as IHTMLSelectElement;
            String currOption = null;
            String currOptionText = null;
            int numberNegative = (negativeText == null) ? 0 : negativeText.Length;
            int numberPositive = (positiveText == null) ? 0 : positiveText.Length;
            int numberOptionsAdded = numberNegative + numberPositive;
                        
            if (ctrl != null)
			{
				IHTMLWindow2 win = getWinRef();
				// Setting length to 0 removes every existing option before the new ones are added.
				ctrl.length = 0;
                for (int countOptions = 0; countOptions < numberOptionsAdded; countOptions++)
                {
                    if (countOptions < numberNegative)
                    {
                        currOption = "" + (-1 * (countOptions + 1));
                        currOptionText = guiManager.makePrintableOptions(negativeText[countOptions]);                     
                    }
                    else
                    {
                        currOption = "" + (countOptions - numberNegative);
                        currOptionText = guiManager.makePrintableOptions(positiveText[countOptions - numberNegative]);
                    }
                    // Each option is created through the window's Option factory, so it belongs to
                    // that window's document.
                    IHTMLElement newOption = (IHTMLElement)((IHTMLOptionElementFactory)(win.Option)).create(currOptionText, currOption, false, false);
                    ctrl.add(newOption, null);
                }			
			}
		}

		/// <summary>
		/// Sets the value attribute. With saveOld it also stores the same value as the oldValue
		/// attribute; writeToControl does this for select controls.
		/// </summary>
		protected internal virtual void setCtrlValue(int ctrlIdx, string val, bool saveOld)
		{
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			if (ctrl != null)
			{
                if (saveOld)
                    ctrl.setAttribute("oldValue", val, 0);
                ctrl.setAttribute("value", val, 0);
			}
		}

		/// <summary>
		/// Replaces the element's inner HTML with val as given.
		/// </summary>
		protected internal virtual void setCtrlInnerHtml(int ctrlIdx, string val)
		{
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			if (ctrl != null)
			{
				ctrl.innerHTML = val;
			}
		}

		/// <summary>
		/// Asks the page script function changeSubtreeVisibility to show or hide the table row
		/// holding the control. The call is late-bound through IDispatch, so a missing function or
		/// any error is ignored. A control outside a registered table passes a null row.
		/// </summary>
		protected internal virtual void displyRow(int ctrlIdx, bool val)
		{
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			IHTMLElement parent = null;
			if (ctrl != null)
			{
				object[] tblInfo = GetParentMGTable(ctrl);
				parent = (IHTMLElement)tblInfo[1];	        
				Type type = currWin.GetType();	       
				try
				{
					type.InvokeMember("changeSubtreeVisibility", BindingFlags.InvokeMethod, null, currWin, new object[] { parent, val }); 
				}		     
				catch 
				{					
				}
			}       
		}

		/// <summary>
		/// Checks the radio button whose value matches val and returns it, or the group's first
		/// button when none matches, or null for a null val. The first pass looks for an exact
		/// value and the second for a value starting with val; the second pass is skipped for "".
		/// </summary>
		protected internal virtual IHTMLOptionButtonElement setRadioChecked(int ctrlIdx, string val)
		{
			IHTMLElement ctrl = null;
			IHTMLOptionButtonElement ctrlOp = null;
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			bool stop = false;
			if (val == null)
			{
				return null;
			}
			// Example with values "10" and "20" and val "2": pass one finds no exact match and
			// unchecks both; pass two reaches "20", which starts with "2", and checks it.
			for (int i = 0; i < 2 && !stop; i++)
			{
			    if (i == 1 && val.Length == 0)
			        continue;
                
                for (int j = 0; j < numberOfBrothers && !stop; j++)					
				{
					ctrl = getCtrlById(ctrlIdx, j);
					if (ctrlValEq(ctrl, val, (i == 0)) == true)
					{
						stop = true;
					}
					else
					{
						// Buttons visited before the match are unchecked. Buttons after it keep
						// their state, because the loop stops at the match.
						ctrlOp = ctrl as IHTMLOptionButtonElement;
						if (ctrlOp != null)
						{
							ctrlOp.@checked = false;
						}
					}
				}
			}
			if (stop == true)
			{
				ctrlOp = ctrl as IHTMLOptionButtonElement;
				if (ctrlOp != null)
				{
					ctrlOp.@checked = true;
				}
			}
			else
			{
				ctrlOp = getCtrlById(ctrlIdx, 0) as IHTMLOptionButtonElement;
			}
			return ctrlOp;
		}

		/// <summary>
		/// Compares the element's value attribute with newVal, fully or as a prefix through
		/// String.StartsWith. A null element or null newVal gives false.
		/// </summary>
		private bool ctrlValEq(IHTMLElement ctrl, string newVal, bool fullLength)
		{
			bool ret = false;
			if (ctrl != null && newVal != null)
			{
                string oldVal = (string)ctrl.getAttribute("value", 0);
				if (fullLength)
				{
					ret = oldVal.Equals(newVal);
				}
				else
				{
					ret = oldVal.StartsWith(newVal);
				}
			}
			return ret;
		}

		protected internal virtual void setDebugMode(int dbgMode)
		{
			debugMode = dbgMode;
		}
				
        /// <summary>
        /// Checks the matching radio, then focuses the window before the element.
        /// </summary>
        protected internal virtual void setRadioFocus(int ctrlIdx, string val)
        {
            IHTMLOptionButtonElement ctrl = setRadioChecked(ctrlIdx, val);
            if (ctrl != null)
            {
                currWin.focus();
                ((IHTMLElement2)ctrl).focus();
            }
	    }

		/// <summary>
		/// Writes to the status bar of an open window only.
		/// </summary>
		protected internal virtual void writeStatus(string msg)
		{            
            IHTMLWindow2 win = getWinRef();
            if (win != null && !win.closed)
            {
                win.status = msg;
            }
		}

		/// <summary>
		/// Expects an img element; any other type fails the cast.
		/// </summary>
		protected internal virtual void setCtrlImage(int ctrlIdx, string src)
		{
			((IHTMLImgElement)getCtrlById(ctrlIdx, 0)).src = src;
		}

		/// <summary>
		/// Sets the CSS cursor on every element of the document and then on the body, replacing
		/// element-specific cursors.
		/// </summary>
		protected internal virtual void setCursor(string shape)
		{
			IHTMLElementCollection all = currWin.document.all;
			for (int i = 0; i < all.length; i++)
			{
                IHTMLStyle style = ((IHTMLElement)all.item(i, 0)).style;
                if (style != null)
                {
                    style.cursor = shape;
                }
			}
			currWin.document.body.style.cursor = shape;
		}

		/// <summary>
		/// Runs script in the window. Without a return value, it uses execScript on the current
		/// window, or on the main window when window 0 has no reference yet. With a return value,
		/// it calls the page function callJs(cmd) through late binding and returns its result, or
		/// null on any failure.
		/// </summary>
		protected internal virtual object execGenralJsCommand(string cmd, bool withRet)
		{
			object ret = null;
			IHTMLWindow2 win;
			win = getWinRef();
			if (!withRet)
			{
				if (win != null)
				{
					win.execScript(cmd, "JScript");
				}
				else
				{
					if (mainWnd != null)
					{
						if (winNum == 0)
						{
							mainWnd.execScript(cmd, "JScript");
						}
					}
				}
			}
			else
			{
				// openWin uses this path to get back the window object created by the page's
				// newWin function.
				try
				{
					Type selfType = win.GetType();
					ret = selfType.InvokeMember("callJs", BindingFlags.InvokeMethod, null, win, new object[] { cmd });
				}
				catch
				{					
				}
			}
			return ret;
		}

		protected internal virtual void writeToMessageBox(string msg)
		{
            IHTMLWindow2 win = getWinRef();
            if (win != null && !win.closed)
            {
                win.alert(msg);
            }
		}


		/// <summary>
		/// Writes newVal according to the control's type letter. Radio groups go through
		/// setRadioChecked, checkboxes are checked only for "1", selects also keep the value in
		/// oldValue, and everything else sets the value attribute.
		/// </summary>
		protected internal virtual void writeToControl(int ctrlIdx, string newVal)
		{
			char ctrlType = getCtrlType(ctrlIdx, null);
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			switch (ctrlType)
			{
				case 'R':
					setRadioChecked(ctrlIdx, newVal);
					break;
				// Expects a checkbox to be an input element, because the cast is not checked.
				case 'C':
					((IHTMLInputElement)ctrl).@checked = newVal.Equals("1");
					break;
				case 'S':
					setCtrlValue(ctrlIdx, newVal, true);
					break;
                default:
					setCtrlValue(ctrlIdx, newVal, false);
					break;
			}
		}

        private char getCtrlType(int ctrlIdx, IHTMLElement elem_NON_MAGIC_CTRL)
		{
            IHTMLElement ctrl;
            if (ctrlIdx > 0)
            {
                ctrl = getCtrlById(ctrlIdx, 0);
            }
            else
            {
                ctrl = elem_NON_MAGIC_CTRL;
            }
			char ret = 'N';
			if (ctrl != null)
			{
				string tag = ctrl.tagName;
				IHTMLInputElement inputCtrl = ctrl as IHTMLInputElement;
				IHTMLSelectElement selectCtrl = ctrl as IHTMLSelectElement;
				if (tag != null)
				{
					// The order of the tests matters. Only a radio group with more than one member
					// gets R; a lone radio input matches none of the input tests and falls through
					// to the tag tests.
					if (selectCtrl != null && tag.ToUpper().StartsWith("SELECT"))
					{
						ret = 'S';
					}
					else if (inputCtrl != null && inputCtrl.type != null && inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_RADIO) && getBrothersCount(ctrlIdx) > 1)
					{
						ret = 'R';
					}
					else if (inputCtrl != null && inputCtrl.type != null && inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_CHECKBOX))
					{
						ret = 'C';
					}
					else if (inputCtrl != null && inputCtrl.type != null && inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_BUTTON))
					{
						ret = 'B';
					}
					else if (inputCtrl != null && inputCtrl.type != null && (inputCtrl.type.Equals("") || inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_TEXT) || inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_PASSWORD)))
					{
						ret = 'T';
					}
					else if (tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_TEXTAREA))
					{
						ret = 'T';
					}
					else if (inputCtrl != null && inputCtrl.type != null && (inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_IMG) || inputCtrl.type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_IMAGE)))
					{
						ret = 'I';
					}
					else if (tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_IMG) || tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_IMAGE))
					{
						ret = 'I';
					}
					else if (tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_ANCHOR) || tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_DIV))
					{
						ret = 'H';
					}
					else if (tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_TABLE))
					{
						ret = 'A';
					}
					else if (tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_IFRAME))
					{
						ret = 'M';
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// For each name in ctrlNameList, appends NAMES_SEPARATOR plus the id of the nearest
		/// enclosing table listed in magicTableNameList (or "undefined"), then NAMES_SEPARATOR plus
		/// "1" for a textarea or "0" otherwise. A missing element gives "undefined" and "0". The
		/// result ends with a separator, and empty output becomes two separators.
		/// </summary>
		protected internal virtual string getMagicTableIDs(string ctrlNameList, string magicTableNameList, int winNum)
		{
			string ret = "";
			object currentCtrl = null;
			IHTMLElement parent = null;
			string[] ctrlListArr = XMLparser.tokenize(ctrlNameList, ConstInterface.NAMES_SEPARATOR);
			IHTMLWindow2 win = getWinRef();
			IHTMLElementCollection all = null;
			// When this instance has no window yet, it adopts the window and the number passed in.
			if (currWin == null)
			{
				win = currWin = getWin(winNum);
				this.winNum = winNum;
			}
			all = win.document.all;
			for (int i = 0; i < ctrlListArr.Length; i++)
			{
				// Only the first element with the name is examined.
				currentCtrl = all.item(ctrlListArr[i], 0);
				if (currentCtrl == null)
				{
					ret = ret + ConstInterface.NAMES_SEPARATOR + "undefined" + ConstInterface.NAMES_SEPARATOR + "0";
				}
				else
				{
					// Climbs from table to table until one has a non-empty id found in
					// magicTableNameList.
					do 
					{
						parent = getParentTable((IHTMLElement)currentCtrl);
						if (parent != null)
						{
							// The list must wrap every id in separators: with S as the separator,
							// id T1 matches only when "S T1 S" occurs in it.
							if (parent.id != null && !parent.id.Equals("") && magicTableNameList.IndexOf(ConstInterface.NAMES_SEPARATOR + parent.id + ConstInterface.NAMES_SEPARATOR) != -1)
							{
								ret = ret + ConstInterface.NAMES_SEPARATOR + parent.id;
								break;
							}
							currentCtrl = parent.parentElement;
						}
					} while(parent != null);
					// A climb that ends without a listed table records "undefined".
					if (parent == null)
					{
						ret = ret + ConstInterface.NAMES_SEPARATOR + "undefined";
					}
					// The element is read again from the collection, because currentCtrl was moved
					// up during the climb.
					string tag = ((IHTMLElement)all.item(ctrlListArr[i], 0)).tagName;
					if (tag != null && tag.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_TEXTAREA))
					{
						ret = ret + ConstInterface.NAMES_SEPARATOR +  "1";
					}
					else
					{
						ret = ret + ConstInterface.NAMES_SEPARATOR +  "0";
					}
				}			
			}
			if (ret == "")
			{
				ret = ConstInterface.NAMES_SEPARATOR + ConstInterface.NAMES_SEPARATOR;
			}
			else
			{
				ret += ConstInterface.NAMES_SEPARATOR;
			}
			return ret;
		}

		/// <summary>
		/// Returns the element itself when it is a table, or its parent when that is a table.
		/// Otherwise it moves up two levels per step, and gives null once the parent is BODY or
		/// HTML.
		/// </summary>
		private IHTMLElement getParentTable(IHTMLElement element)
		{
			IHTMLElement parent = null;
			string tagName = null;
			string tag = null;
			while (element != null && parent == null)
			{
				tag = element.tagName;
				tagName = element.parentElement.tagName;
				if (element.parentElement is IHTMLTable)
				{
					parent = element.parentElement;
				}
				else if (element is IHTMLTable)
				{
					parent = element;
				}
				else if (tagName.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_BODY) || tagName.ToUpper().Equals( ConstInterface.CTRL_HTMLTYPE_HTML))
				{
					element = null;
				}
				else
				{
					element = element.parentElement.parentElement;
				}
			}
			return parent;
		}

		/// <summary>
		/// Window 0 is the main window. Other numbers resolve through guiManager's registered
		/// instances, and null is returned when none is registered.
		/// </summary>
		private IHTMLWindow2 getWin(int wndNum)
		{
			IHTMLWindow2 ret = null;
			if (wndNum != 0) 
			{
				DOMWndData subWin = guiManager.getWindowsArrayElement(wndNum);
                if (subWin != null)
				{
					ret = subWin.getWinRef();
				}				
			}
			else 
			{
				ret = mainWnd;
			}
			return ret;		
		}

		/// <summary>
		/// Opens help for url only when the window reference exists.
		/// </summary>
		protected internal virtual void displayUrlHelp(string url)
		{
			if (currWin != null)
			{
				currWin.showHelp(url, "", "");
			}
		} 

		/// <summary>
		/// Expects a window reference; the browser confirm result is returned as is.
		/// </summary>
		protected internal virtual bool displyConfirmBox(string msg)
		{
			return currWin.confirm(msg);
		}

		/// <summary>
		/// Returns the inner HTML of the MGDATA element once its readyState is "complete", or "" if
		/// it is missing or still loading.
		/// </summary>
		protected internal virtual string getXML()
		{
			string ret = "";
			object magicData = "MGDATA";
			if (currWin == null)
			{
				currWin = getWin(winNum);
			}
			IHTMLElement2 curr = (IHTMLElement2)currWin.document.all.item(magicData, 0);
			// The window is resolved first, so this also works before getCtrlIds has run.
			if (curr != null && curr.readyState.Equals("complete"))
			{
				ret= ((IHTMLElement)curr).innerHTML;
			}
			return ret;
		}

		/// <summary>
		/// True when any member of the group is checked; it stops at the first checked member.
		/// </summary>
		protected internal virtual bool isRadioGroupChecked(int ctrlIdx)
		{
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			IHTMLInputElement ctrl = null;
			bool selected = false;
			for (int i = 0; i < numberOfBrothers; i++)
			{
				ctrl = getCtrlById(ctrlIdx, i) as IHTMLInputElement;
				if (ctrl != null)
				{
					if (ctrl.@checked == true)
					{
						selected = true;
						break;
					}
				}
			}
			return selected;
		}

		/// <summary>
		/// Moves the window to 0,0 and sizes it by state: normal uses two thirds of the available
		/// screen, so 1920x1040 becomes 1280x693 after integer division; maximized uses the full
		/// available size; minimized uses 0,0.
		/// </summary>
		protected internal virtual void setMinMaxWin(int param)
		{
			if (currWin != null)
			{
				currWin.moveTo(0,0);
				switch (param)
				{
                    case (int)MG_STATE.NORMAL:
						currWin.resizeTo(currWin.screen.availWidth * 2 / 3, currWin.screen.availHeight * 2 / 3);
						break;
                    case (int)MG_STATE.MAXIMIZED:
						currWin.resizeTo(currWin.screen.availWidth, currWin.screen.availHeight);
						break;
                    case (int)MG_STATE.MINIMIZED:
						currWin.resizeTo(0,0);
						break;
				}
			}
		}

		/// <summary>
		/// "X" and "Y" give the window's screen position, "H" and "W" the body's client size, any
		/// other key 0, and a missing window -1.
		/// </summary>
		protected internal virtual int getWinProp(string prop)
		{
			int ret = -1;
			if (currWin != null)
			{
                switch (prop)
				{
					case "X":
						ret = ((IHTMLWindow3)currWin).screenLeft;						
						break;
					case "Y":
						ret = ((IHTMLWindow3)currWin).screenTop;
						break;
					case "H":
						ret = ((IHTMLElement2)currWin.document.body).clientHeight;
						break;
					case "W":
						ret = ((IHTMLElement2)currWin.document.body).clientWidth;
						break;
					default:
						ret = 0;
						break;
				}
			}
			return ret;
		}

		/// <summary>
		/// The cursor-position and select-size property types return the client size including
		/// padding; every other type returns the summed offset position from getClientLeftOrTop. A
		/// missing window or control gives 0.
		/// </summary>
		protected internal virtual int getControlProp(int ctrlIdx, int propType)
		{
			IHTMLElement ctrl = null;
			int ret = 0;
			if (currWin != null)
			{
				ctrl = getCtrlById(ctrlIdx, 0);
				if (ctrl != null)
				{
                    if (propType == ConstInterface.C_CMD_GET_CURSOR_POS || propType == ConstInterface.C_CMD_GET_SLCT_SIZE)
					{
						ret = getPadding(ctrl, propType);
					}
					else
					{
						ret = getClientLeftOrTop(ctrl, propType);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Client width or height plus twice each side's padding. With clientWidth 100, paddingLeft
		/// "2px" and paddingRight "3px", the cursor-position type returns 100 + 4 + 6 = 110.
		/// </summary>
		private int getPadding(IHTMLElement ctrl, int propType)
		{
			int ret = 0;
			IHTMLStyle ctrlStyle = ctrl.style;
			IHTMLCurrentStyle ctrlCurrentStyle = ((IHTMLElement2)ctrl).currentStyle;
			string val = null;
			string currentVal = null;

            if (propType == ConstInterface.C_CMD_GET_CURSOR_POS)
			{
				ret = ((IHTMLElement2)ctrl).clientWidth;
				val = (ctrlStyle != null) ? ((string)ctrlStyle.paddingLeft) : "";
				currentVal = (ctrlCurrentStyle != null) ? ((string)ctrlCurrentStyle.paddingLeft) : "";
				ret = ret + clacPadding(val, currentVal) * 2;
				val = (ctrlStyle != null) ? ((string)ctrlStyle.paddingRight) : "";
				currentVal = (ctrlCurrentStyle != null) ? ((string)ctrlCurrentStyle.paddingRight) : "";
				ret = ret + clacPadding(val, currentVal) * 2;
			}
			else
			{
				ret = ((IHTMLElement2)ctrl).clientHeight;
				val = (ctrlStyle != null) ? ((string)ctrlStyle.paddingTop) : "";
				currentVal = (ctrlCurrentStyle != null) ? ((string)ctrlCurrentStyle.paddingTop) : "";
				ret = ret + clacPadding( val, currentVal) * 2;
				val = (ctrlStyle != null) ? ((string)ctrlStyle.paddingBottom) : "";
				currentVal = (ctrlCurrentStyle != null) ? ((string)ctrlCurrentStyle.paddingBottom) : "";
				ret = ret + clacPadding(val, currentVal) * 2;
			}
			return ret; 
		}

		/// <summary>
		/// Pixel padding from the inline style, else from the computed style, else 0. "4px" gives
		/// 4; a value without "px" makes Substring throw ArgumentOutOfRangeException and gives 0;
		/// "1.5px" throws FormatException and gives 0.
		/// </summary>
		private int clacPadding(string stylePad, string currentStylePad)
		{
			string padStr = null;
            if (stylePad != null && !(stylePad.Equals("")))
			{
				padStr = stylePad;
			}
			else if (currentStylePad != null && !currentStylePad.Equals(""))
			{
				padStr = currentStylePad;
			}
			else
			{
				return 0;
			}
			try
			{
                return Int32.Parse(padStr.Substring(0, padStr.IndexOf("px")));
			}
			catch (FormatException e)
			{
				return 0;
			}
			catch (ArgumentOutOfRangeException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Adds offsetLeft (for C_CMD_RELATIVE_COL) or offsetTop up the offsetParent chain. The
		/// climb stops at an element whose inline position is "absolute" or whose position reads as
		/// null.
		/// </summary>
		private int getClientLeftOrTop(IHTMLElement ctrl, int propType)
		{
            int ret = 0;
			if (ctrl != null && !ctrl.Equals(currWin))
			{
                if (propType == ConstInterface.C_CMD_RELATIVE_COL)
				{
					ret = ctrl.offsetLeft;
				}
				else
				{				
					ret = ctrl.offsetTop;
				}
				if (ctrl.style != null && ctrl.style.position != null && !ctrl.style.position.Equals("absolute"))
				{
					ret = ret + getClientLeftOrTop(ctrl.offsetParent, propType);
				}
			}
			return ret;
		}
       
		/// <summary>
		/// Places the caret in a text control. "E" goes to the end, "B" to the start, and "N"
		/// replaces the current selection with a newline when the selection lies inside the
		/// control. It returns false only when the window is missing or closed.
		/// </summary>
		protected internal virtual bool setCursorInField(int ctrlIdx, string direction)
		{
			if (currWin == null || currWin.closed)
			{
                return false;
			}
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			if (ctrl != null)
			{
                switch (direction)
				{
                    case "E" :
                        // A disabled, hidden or display-none control is left alone but still
                        // reports true.
                        if (((IHTMLElement3)ctrl).disabled || (ctrl.style != null && ctrl.style.visibility != null && ctrl.style.visibility.ToLower().Equals("hidden")) || (ctrl.style != null && ctrl.style.display != null && ctrl.style.display.ToLower().IndexOf("none") != -1))
                            return true;
                        try
                        {
                            // The caret moves by the length of the whole text, which puts it at
                            // the end; any failure is ignored.
                            IHTMLTxtRange txtCtrl = createTextRange(ctrlIdx);                                 
                            int txtLength = txtCtrl.text.Length;                            
                            caretPosSet(ctrlIdx, txtLength);
                        }
                        catch {}                        
                        break;
                    case "B" :
                        caretPosSet(ctrlIdx, 0);
                        break;
                    // The document selection is used, so nothing changes unless the selection's
                    // parent is this control.
                    case "N" :
                        IHTMLElement curr = getCtrlById(ctrlIdx, 0);
                        IHTMLTxtRange txtRange = (IHTMLTxtRange)((IHTMLDocument2)curr.document).selection.createRange();
                        if (txtRange != null && txtRange.parentElement() == curr)
                        {
                            txtRange.text = "\n";
                            txtRange.select();
                        }
                        break;
                }
			}
			return true;
		}
       
		/// <summary>
		/// Focuses the checked member of a radio group, or the first member when none is checked.
		/// </summary>
		protected internal virtual bool setCursorInRadioField(int ctrlIdx)
		{
			if (currWin == null || currWin.closed)
			{				
                return false;		
			}
			IHTMLElement ctrl = getRadioFocused(ctrlIdx);
			ctrl = (ctrl == null) ? getCtrlById(ctrlIdx, 0) : ctrl;
			((IHTMLElement2)ctrl).focus();
			return true;
		}

        /// <summary>
        /// First checked member of the group, or null.
        /// </summary>
        private IHTMLElement getRadioFocused(int ctrlIdx)
        {
            IHTMLElement ctrl = null;
            IHTMLInputElement ctrlInput = null;
            int numberOfBrothers = getBrothersCount(ctrlIdx);
            for (int i = 0; i < numberOfBrothers; i++)
            {
                ctrlInput = getCtrlById(ctrlIdx, i) as IHTMLInputElement;
                if (ctrlInput != null)
                {
                    if (ctrlInput.@checked == true)
                    {
                        ctrl = (IHTMLElement)ctrlInput;
                        break;
                    }
                }
            }
            return ctrl;
        }

		/// <summary>
		/// Reads a control's value by its type letter. Text-like controls return value, single
		/// selects their value, multiple selects a joined list, checkboxes "1" or "0", images their
		/// src, and radio groups the checked member's value. Exceptions are swallowed and null
		/// becomes "".
		/// </summary>
		protected internal virtual string getControlValue(int ctrlIdx)
		{
			string ret = "";
			IHTMLElement ctrl = getCtrlById(ctrlIdx, 0);
			try
			{
				if (ctrl != null)
				{
                    switch(getCtrlType(ctrlIdx, null))
					{
                        case 'B':
						case 'L':
						case 'T':
							IHTMLInputElement input = ctrl as IHTMLInputElement;
							if (input != null)
							{
								ret = input.value;
							}
							else
							{
								ret = ((IHTMLTextAreaElement)ctrl).value;
							}
							break;
						case 'S':
							// A type other than the single-select type is treated as a multiple
							// select.
							if (((IHTMLSelectElement)ctrl).type.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_SELECT_ONE))
							{
								ret = ((IHTMLSelectElement)ctrl).value ;
							}
							else
							{
								ret = getMultipleSelectValue(ctrl);
							}
							break;
						case 'C':
							if (((IHTMLInputElement)ctrl).@checked)
							{
								ret = "1";
							}
							else
							{
								ret = "0";
							}
							break;
						case 'I':
							ret = ((IHTMLImgElement)ctrl).src;
							break;
						case 'R':
                            // With no checked member, the initial "" is returned.
                            IHTMLElement radioFocused = getRadioFocused(ctrlIdx);
							if (radioFocused == null)
							    return ret;
                            ret = ((IHTMLInputElement)radioFocused).value;
						    break;
					}

				}
			}
			catch 
			{
			}
            return ret == null ? "" : ret;
		}	

		/// <summary>
		/// Joins the values of the selected options with commas, escaping "-" and "," with a
		/// backslash. Selected values "a-b" and "c" give "a\-b,c".
		/// </summary>
		private string getMultipleSelectValue(IHTMLElement ctrl)
		{
			string stOptions = "";
			IHTMLSelectElement sel = ctrl as IHTMLSelectElement;
			if (sel != null)
			{
				for (int i = 0; i < sel.length; i++)
				{
					IHTMLOptionElement curr = sel.item(i, 0) as IHTMLOptionElement;
					if (curr != null)
					{
						if (curr.selected == true)
						{
							string val = curr.value ;
							val = val.Replace("-", "\\-");
							val = val.Replace(",", "\\,");
							if (stOptions.Equals(""))
							{
								stOptions += val;
							}
							else
							{
								stOptions = stOptions + "," + val;
							}
						}
					}
				}
			}
			return stOptions;
		}

	    /// <summary>
	    /// Zero-based index of the checked member as a string, or the literal "null" when none is
	    /// checked.
	    /// </summary>
	    protected internal virtual string getRadioFocusedIdx(int ctrlIdx)
		{
			string val = "null";
			IHTMLInputElement ctrl = null;
			int numberOfBrothers = getBrothersCount(ctrlIdx);
			for (int i = 0; i < numberOfBrothers; i++)
			{
				ctrl = (getCtrlById(ctrlIdx, i) as IHTMLInputElement);
				if (ctrl != null)
				{
					if (ctrl.@checked == true)
					{
						val = "" + i;
						break;
					}
				}
			}
			return val;
		}
        
		/// <summary>
		/// Expects the control to exist; its className is returned directly.
		/// </summary>
		protected internal virtual string getCtrlCssClass(int ctrlIdx)
		{
			return getCtrlById(ctrlIdx, 0).className;
		}

		/// <summary>
		/// Inline cssText of the first element, with null turned into "".
		/// </summary>
		protected internal virtual string getCtrlCssStyle(int ctrlIdx)
		{
            string ret = "";
			IHTMLStyle style = getCtrlById(ctrlIdx, 0).style;
            if (style != null)
                ret = style.cssText;
            if (ret == null)
                ret = "";
            return ret;
		}

		/// <summary>
		/// propId 23 returns the body's client width and 24 its client height; any other id is
		/// logged and returns 0.
		/// </summary>
		protected internal virtual int getFormSize(int propId)
		{
			int ret = 0;
			switch (propId)
			{
                case 23:
					ret = ((IHTMLElement2)currWin.document.body).clientWidth;
					break;
                case 24:
					ret = ((IHTMLElement2)currWin.document.body).clientHeight;
					break;
				default: 
					clientManager.writeQcToLog("GUIManager.getFormSize() there is no Form property for " + propId);
					break;
			}
			return ret;
		}

		/// <summary>
		/// False when the control, or any of its ancestors, is disabled, hidden or display:none
		/// according to inline styles. For a radio group the checked member is tested, or the first
		/// member when none is checked. A missing window or control counts as parkable.
		/// </summary>
		protected internal virtual bool isParkable(int ctrlIdx)
		{
			bool ret = true;
			IHTMLElement ctrl = null;
			if (currWin != null)
			{
				ctrl = getCtrlById(ctrlIdx, 0);
				if (ctrl != null)
				{
					if (getBrothersCount(ctrlIdx) > 1)
					{
                        ctrl = getRadioFocused(ctrlIdx);
						ctrl = (ctrl == null) ? getCtrlById(ctrlIdx, 0) : ctrl;
					}
					do
					{
						if (((IHTMLElement3)ctrl).disabled || (ctrl.style != null && ctrl.style.visibility != null && ctrl.style.visibility.ToLower().Equals("hidden")) || (ctrl.style != null && ctrl.style.display != null && ctrl.style.display.ToLower().IndexOf("none") != -1))
						{
							ret = false;
							break;
						}
						ctrl = ctrl.parentElement;
					} while (ctrl != null);
				}
			}
			return ret;
		}

		/// <summary>
		/// Opens or reuses the window for window number mgdNum and posts the request to it. There
		/// are three branches: a standalone window handed over by a batch, an already open window
		/// with the same name, or a new window created by the page's newWin function (or a named
		/// frame). The new instance is registered, or stored on the opener in standalone mode. A
		/// 100 ms polling timer is started on the opener, and the form is posted through postURL.
		/// </summary>
		protected virtual internal void openWin(int openerNum, int mgdNum, string frame, string winName, string aURL, string aApp, string contextId, int sessionCount, string XMLData,
            bool standAlone, bool byBatch, long reqId, int BCRecoveryTime)
		{
			string movements = null;			
			IHTMLWindow2 opener = null;
			DOMWndData currMgd = null;
			DOMWndData openerMgd = null;
			IHTMLWindow2 retWin = null;
            NameValueCollection urlArgsCollection = null;
			if (mainWnd != null)
			{
                if (!standAlone)
                    guiManager.setInOpenWinVal(true);
				// isAstra() selects the full feature string; otherwise the normal one is used.
				if (clientManager.isAstra()) 
                    movements = ConstInterface.WND_FEATURES_FULL;
                else                
					movements = ConstInterface.WND_FEATURES;
                // Non-standalone windows open far off screen. initNewWindow later moves them to
                // their real location.
                if (!standAlone)
					movements += "left=10000, top=10000, scrollbars=yes";
				if (openerNum == winNum)
				{
					openerMgd = this;
					opener = currWin;
				}
				else
				{
					openerMgd = guiManager.getWindowsArrayElement(openerNum);
					opener = openerMgd.getWinRef();
				}			
                // The thread runs at lowest priority while the window is opened and posted, and
                // the original priority is put back at the end.
                ThreadPriority prioOrig = System.Threading.Thread.CurrentThread.Priority;
                System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Lowest;
				currMgd = guiManager.getWindowsArrayElement(mgdNum);	
				// A batch standalone window is taken over once. guiManager forgets it, and the
				// query arguments of its URL are forwarded to the new post.
				if (byBatch && guiManager.getBatchStandAloneWin() != null)
				{
					retWin  = guiManager.getBatchStandAloneWin();
					currMgd = new DOMWndData(mainWnd, guiManager, clientManager, mgdNum);
					currMgd.setWinRef(retWin);
					guiManager.setBatchStandAloneWin(null);
					urlArgsCollection = getUrlArgs(guiManager.getBatchStandAloneURL());
				}
				else if (winName != null && winName.Length > 0 && currMgd != null && currMgd.getWinRef() != null)
				{
					// In standalone mode the named window's timers are released and it is
					// unregistered. Otherwise the existing instance is reset so that numbering
					// runs again.
					if (standAlone)
					{
						retWin = currMgd.getWinRef();
						closeDOMReferences(retWin);
						guiManager.setWindowsArrayElementWithNull(mgdNum);
					}
					else
					{
                        currMgd.setIsNumberingDone(false);
						currMgd.setCanCloseWin(true);
						currMgd.setDoNullify(false);
					}
				}
				else
				{
					bool nameSetSuccess  = false;
					// The frame name wins over winName and is quoted for the script call: frame ""
					// and winName "w1" give "w1" in quotes.
					string newName = "" + frame;
					if (newName.Length == 0 && winName != null)
					{
						newName = winName;
					}
					newName = "\"" + newName + "\"";

					if (frame.Equals(""))
					{
						retWin = (IHTMLWindow2)openerMgd.execGenralJsCommand("newWin(" + newName + ",\"" + movements + "\")", true);
					}
					else
					{
						// A frame with this name in any registered window is reused instead of
						// opening a new window.
						retWin = getFrameWnd(frame);
						if (retWin == null)
						{
							retWin = (IHTMLWindow2)openerMgd.execGenralJsCommand("newWin(" + newName + ",\"" + movements + "\")", true);
						}
						else
						{                            
							try
							{
								// Publishes the frame window through the main window's newWinRef
								// script property; postURL and isLoadComplete read it back when
								// their reference fails.
								Type selType = mainWnd.GetType();
								object[] args = {retWin};
								selType.InvokeMember("newWinRef", BindingFlags.SetProperty, null, mainWnd, args);
							}
							catch
							{
								clientManager.writeErrorToLog("in DOMWndData.openWin - setting the new win ref for frame/Iframe failed");
							}
                            // Marks the reuse of an existing frame, which sets doNullify to false
                            // below.
                            nameSetSuccess = true;
						}
					}
					if (!standAlone)
					{
						currMgd = new DOMWndData(mainWnd, guiManager, clientManager, mgdNum);
						currMgd.setWinRef(retWin);
						if (nameSetSuccess)
						{
							currMgd.setDoNullify(false);                            
						}
					}
				}
				if (!standAlone)
				{	
					guiManager.setWindowsArrayElement(mgdNum, currMgd);
				}
				else 
				{
					openerMgd.setStandAloneRef(retWin);
				}				
				// Only one polling interval per opener: an id of -1 means none is running. The
				// script calls mainWnd.runTimer with OPENWIN_TIMER and the opener's number every
				// 100 ms.
				if (!standAlone && openerMgd.getNewWinInterval() == -1)
				{									
					object lang = "JScript";
					openerMgd.setNewWinInterval(opener.setInterval("mainWnd.runTimer(" + ConstInterface.OPENWIN_TIMER + ", false, " +  openerMgd.getWinNum() + ")",  100, ref lang));
				}
				// Non-standalone windows post through their own instance. Standalone posts go
				// through this instance into the returned window.
				if (!standAlone)
				{
					currMgd.postURL(aURL, aApp, contextId, sessionCount, XMLData, null, urlArgsCollection, byBatch, standAlone, reqId, BCRecoveryTime);
				}
				else
				{
                    postURL(aURL, aApp, contextId, sessionCount, XMLData, retWin, null, false, standAlone, reqId, BCRecoveryTime);
				}
				System.Threading.Thread.CurrentThread.Priority = prioOrig;
			}
		}

		/// <summary>
		/// Parses the query part after "?" into name/value pairs, leaving out APPNAME, PRGNAME, CTX
		/// and SESSION, which postURL writes itself. "x?A=1&amp;CTX=5&amp;B=2" gives A=1 and B=2.
		/// Each pair must contain "=" so that kv[1] exists.
		/// </summary>
		private NameValueCollection getUrlArgs(string url)
		{
			NameValueCollection ret = new NameValueCollection();
            int index = url.IndexOf("?"); 
            if (index >= 0)
            {
                url = url.Substring(index + 1);
            }
			if (url.Length > 0)
			{
				string[] kvTuples = XMLparser.tokenize(url, "&");
				for (int i = 0; i <  kvTuples.Length; i++)
				{
					string[] kv = kvTuples[i].Split("=".ToCharArray()); 
                    if (kv[0] != "APPNAME" 
                        && kv[0] != "PRGNAME"
                        && kv[0] != "CTX"
                        && kv[0] != "SESSION")
					{
						ret.Add(kv[0], kv[1]);
					}
				}
			}
			return ret;
		}
		
        // nameOfFrame - without letter prefix
		private IHTMLWindow2 getFrameWnd(string nameOfFrame)
		{
			// Searches the frame tree under the safe top of every registered window and returns
			// the first frame named nameOfFrame, or null. An exception while searching one window
			// resets the result and moves on to the next window.
			IHTMLWindow2 targetWin = null;
            if (nameOfFrame != null && nameOfFrame.Length > 0)
			{
				for (int i = 0; i < guiManager.getWindowsArraySize() && targetWin == null; i++)
				{
					DOMWndData mgd = guiManager.getWindowsArrayElement(i);
					try
					{
						IHTMLWindow2 safeTop = null;
						if (mgd != null)
						{
							safeTop = mgd.getSafeTop();
						}
						if (safeTop != null && safeTop.frames != null)
						{
						    object[] res = findFrameWnd(safeTop, nameOfFrame, false);
							targetWin = res[0] as IHTMLWindow2;
						}
					}
					catch
					{
						targetWin = null;
					}
				}			
			}
			return targetWin;
		}

		/// <summary>
		/// Returns {frame window, path}. Direct children are searched first, then each child's
		/// subtree. With returnPath, the path lists the frame names from outer to inner, each
		/// preceded by "$%$". Finding "B" inside frame "A" gives "$%$A$%$B": the recursion returns
		/// "$%$B" and the caller prepends "$%$A".
		/// </summary>
		private object[] findFrameWnd(IHTMLWindow2 win, string nameOfFrame, bool returnPath)
		{
			IHTMLWindow2 frameWin = null;
            String path = null;
            object index = null;
            IHTMLFramesCollection2 frameSet = win.frames;
			if (frameSet != null)
			{
                // look for the frame in win's frame collection
                for (int i = 0; i < frameSet.length; i++)
                {
                    try
                    {
                        index = i;
                        frameWin = frameSet.item(ref index) as IHTMLWindow2;
                        if (frameWin != null && frameWin.name != null && frameWin.name.Equals(nameOfFrame))
                            break;
                        frameWin = null;
                    }
                    catch
                    {
                        frameWin = null;
                    }
                }
                // A direct hit returns at once with a path holding only its own name.
                if (frameWin != null)
                {
                    if (returnPath) 
                        path = "$%$" + nameOfFrame;
                    return new Object[] { frameWin, path};
                }
				
                // look for the frame in children's frame collection
                IHTMLWindow2 sonFrame = null;
                object[] ret;
				for (int i = 0; i < frameSet.length && frameWin == null; i++)
				{
					index = i;
                    sonFrame = frameSet.item(ref index) as IHTMLWindow2;
					if (sonFrame != null)
					{
						// Only frames that themselves contain frames are searched further.
						if (sonFrame.frames != null && sonFrame.frames.length > 0)
						{
							ret = findFrameWnd(sonFrame, nameOfFrame, returnPath);
							frameWin = ret[0] as IHTMLWindow2;
                            path = (String) ret[1];
                            if (frameWin != null)
                            {
                                if (returnPath)
                                {
                                    // An unnamed intermediate frame adds no segment to the path.
                                    String currSonFrameName = getSonFrameName(win, i);
                                    if (currSonFrameName != null && currSonFrameName.Length > 0)
                                    {
                                        path = "$%$" + currSonFrameName + path;
                                    }
                                }
                            }                            
						}
					}
				}			
			}
            return new Object[] { frameWin, path };            
		}

        /// <summary>
        /// Name of the child frame at idx, or null when it is missing or unnamed.
        /// </summary>
        private String getSonFrameName(IHTMLWindow2 win, object idx)
        {
            String ret = null;
            IHTMLWindow2 currSonFrame = ((IHTMLFramesCollection2)win.frames).item(ref idx) as IHTMLWindow2;
            if (currSonFrame != null)
            {
                ret = currSonFrame.name;
                if (ret != null && ret.Length > 0)
                    return ret;
                ret = null;
            }            
            return ret;
        }
        
        /// <summary>
        /// Posts the request by writing a hidden form into the target window and submitting it. The
        /// form carries CTX, SESSION, APPNAME, REQID and REQRECOVERYTIME when both are positive,
        /// any extra URL arguments, and DATA, with values HTML-encoded. The form name is "form"
        /// plus the session number, so the final lookup finds the form just written.
        /// </summary>
        private void postURL(string URL, string app, string CTX, int session, string XMLData, IHTMLWindow2 newWnd,  
            NameValueCollection urlArgs, bool byBatch, bool standAlone, long reqId, int BCRecoveryTime)
        {        
            string formFields;
			string method = "POST";
			string formName = "form" + session;
			IHTMLWindow2 useWin = null;
			if (newWnd == null)
			{
				useWin = currWin;
			}
			else
			{
				useWin = newWnd;
			}
			object objMagicData = "MGDATA";
            // For session 3 the form is named "form3" and posts to the HTML-encoded URL.
            formFields = "<FORM name='" + formName + "' method='" + method + "' action='" + WebUtility.HtmlEncode(URL) + "'" + " + ENCTYPE='application/x-www-form-urlencoded'>\n" +
                   "<input type=hidden name='CTX'     value='" + WebUtility.HtmlEncode(CTX) + "'>\n" +
                   "<input type=hidden name='SESSION' value='" + session + "'>\n" + 
                   "<input type=hidden name='APPNAME' value='" + WebUtility.HtmlEncode(app) + "'>";
            if (reqId > 0 && BCRecoveryTime > 0)
            {
                formFields = formFields + "\n" +
                    "<input type=hidden name='REQID' value='" + reqId + "'>\n" +
                    "<input type=hidden name='REQRECOVERYTIME' value='" + BCRecoveryTime + "'>";
            }
            if (urlArgs != null)
            {
                IEnumerator keyEnum = urlArgs.GetEnumerator();
                while (keyEnum.MoveNext())
                {
                    string key = (string)keyEnum.Current;
                    formFields = formFields + "\n" +
                        "<input type=hidden name='" + WebUtility.HtmlEncode(key) + "' value='" + WebUtility.HtmlEncode(urlArgs[key]) + "'>";
                }
            }
            formFields = formFields + "\n" +
				"<input type=hidden name='DATA'    value='" + WebUtility.HtmlEncode(XMLData) + "'></FORM>";
			try
			{				
				IHTMLElement magicTag = useWin.document.all.item(objMagicData , 0) as IHTMLElement;
				// Clicks and double clicks are blocked in the document while the request is
				// pending.
				useWin.execScript("document.onclick = new Function(\"return false; \");", "Jscript");
				useWin.execScript("document.ondblclick = new Function(\"return false; \");", "Jscript");
                if (magicTag != null)
                {
                    // "MGMG" is a marker in the data element; isLoadComplete treats it as "not
                    // loaded yet" until the response replaces it.
                    magicTag.innerHTML = "MGMG";                
                }
				// Both time readings subtract the same constant, so elapsed is the difference in
				// milliseconds. The wait ends when the document is complete or after 5000 ms, and
				// it is skipped for batch and standalone posts.
				DateTime currTime = System.DateTime.Now;
				long currMsTime = (currTime.Ticks - 621355968000000000) / 10000;
				long elapsed = 0;
				while (!byBatch && !standAlone && !useWin.document.readyState.Equals("complete") && elapsed < 5000)
				{
					try
					{
						System.Threading.Thread.Sleep(new TimeSpan(100));
					}
					catch(System.Threading.ThreadInterruptedException ie)
					{}
					elapsed = ((System.DateTime.Now.Ticks - 621355968000000000) / 10000) - currMsTime;
				}
				useWin.document.body.innerHTML += formFields;				

                try
                {
                    // Reading the body again checks that the reference still works. If it throws,
                    // the window is fetched again from the main window's newWinRef property before
                    // the submit.
                    int bodyLength = useWin.document.body.innerHTML.Length;                    
                }
                catch
                {
                    try
                    {
                        useWin = (IHTMLWindow2)mainWnd.GetType().InvokeMember("newWinRef", BindingFlags.GetProperty, null, mainWnd, new Object[0]);
                    }
                    catch { }
                }
			}
			catch
			{
				// On failure the document gets a body if it has none, and its content is replaced
				// by the form alone.
				if (useWin.document.body == null)
				{
					((IHTMLDOMNode)useWin.document).appendChild((IHTMLDOMNode)useWin.document.createElement("body"));
				}
				useWin.document.body.innerHTML = "";
				useWin.document.body.innerHTML += formFields;
			}
            ((IHTMLFormElement)(useWin.document.all.item(formName, 0))).submit();
        }

        /// <summary>
        /// Polls the window being opened and returns a code: "1" ready, "0" not ready yet, "-1"
        /// closed or an error page, "-1" followed by MGDATA for a window that closes itself, "-2"
        /// confirm declined, "-4" when an exception message starts with "ACC". Other exceptions are
        /// rethrown. Each negative code, except "-4", also clears guiManager's in-open-window flag.
        /// </summary>
        protected internal virtual string isLoadComplete(int newWndNum, bool confirmWait, int openerWndNum, string confirmMsg, bool standAlone)
		{
			IHTMLWindow2 newGi = null;
			DOMWndData newMgd = null;
			IHTMLElement elmnt = null;
			string ret = null;		
			bool result = false;
			try
			{
                if (!standAlone)
                {
                    if (newWndNum == this.winNum)
                    {
                        newGi = currWin;
                        newMgd = this;
                    }
                    else
                    {
                        newMgd = guiManager.getWindowsArrayElement(newWndNum);
                        newGi = newMgd.getWinRef();
                    }
                }
                else
                {
                    newGi = standAloneWin;
                }			
                if (!standAlone)
                {
                    try
                    {
                        // A failing closed check recovers the reference from the main window's
                        // newWinRef property and stores it before testing again.
                        if (newMgd == null || newGi == null || newGi.closed)
                        {
                            guiManager.setInOpenWinVal(false);
                            return "-1";
                        }
                    }
                    catch
                    {
                        try
                        {
                            newGi = (IHTMLWindow2)mainWnd.GetType().InvokeMember("newWinRef", BindingFlags.GetProperty, null, mainWnd, new Object[0]);
                        }
                        catch { }
                        newMgd.setWinRef(newGi);
                        if (newGi.closed)
                        {
                            guiManager.setInOpenWinVal(false);
                            return "-1";
                        }               
                    }
                }

                // The check always runs in the opener's instance: a different instance forwards
                // the whole call to it.
                if (this.winNum != openerWndNum)
                {
                    return guiManager.getWindowsArrayElement(openerWndNum).isLoadComplete(newWndNum, confirmWait, openerWndNum, confirmMsg, standAlone);                   
                }
                if (!standAlone)
                {
                    // The page title tells the state: an execution error page is moved into view
                    // (unless it is a frame) and reported as "-1".
                    if (newGi.document.title.Equals("Execution Error"))
                    {
                        if (!winIsFrame(newGi))
                        {
                            newGi.moveTo(10, 10);
                        }
                        guiManager.setInOpenWinVal(false);
                        return "-1";
                    }
                    else if (newGi.document.title.Equals("Magic is going to close this window"))
                    {
                        // A page that announces it will close passes its MGDATA content back
                        // behind "-1", and a non-frame window is closed and unregistered.
                        elmnt = newGi.document.all.item("MGDATA", 0) as IHTMLElement;
                        if (elmnt != null)
                        {
                            ret = elmnt.innerHTML;
                        }
                        else
                        {
                            ret = "";
                        }
                        if (!winIsFrame(newGi))
                        {
                            newGi.close();
                            guiManager.setWindowsArrayElement(newWndNum, null);
                        }
                        guiManager.setInOpenWinVal(false);
                        return "-1" + ret;
                    }
                }
                // With confirmWait the window is brought into view and the user's refusal gives
                // "-2".
                if (confirmWait)
				{
					if (!winIsFrame(newGi))
					{
						newGi.moveTo(10, 10);
					}
					result = newGi.confirm(confirmMsg);
					if (!result)
					{
						guiManager.setInOpenWinVal(false);
						return "-2";
					}
				}
                if (!standAlone)
                {
                    // Ready means the MGscript script element is complete and MGDATA holds
                    // something other than "" or the "MGMG" marker written by postURL.
                    if (newMgd == null || newGi == null || newGi.document == null || newGi.document.scripts == null || newGi.document.scripts.item("MGscript", 0) == null ||
                        !((IHTMLElement2)(newGi.document.scripts.item("MGscript", 0))).readyState.Equals("complete"))
                    {
                        return "0"; //the window opened but it's html source is not ready.
                    }
                    else
                    {
                        elmnt = newGi.document.all.item("MGDATA", 0) as IHTMLElement;
                        if (elmnt == null || elmnt.innerHTML == null || elmnt.innerHTML.Equals("MGMG") || elmnt.innerHTML.Equals(""))
                        {
                            return "0"; //the window opened but it's html source is not ready.    	
                        }	
                        else
                        {
                            return "1"; // all source are loaded !
                        }
                    }
                }
                else
                {
                    // A complete standalone window releases its reference, stops the polling
                    // interval and schedules one runTimer call 500 ms later.
                    if (newGi.document != null && newGi.document.readyState.Equals("complete"))
                    {
                        standAloneWin = null;
                        clearOpenWinTimer();
                        object lang = "JScript";
                        currWin.setTimeout("mainWnd.runTimer(" + ConstInterface.OPENWIN_TIMER + ", false, " + getWinNum() + ")", 500, ref lang);
                        return "1"; // all source are loaded !
                    }
                    else
                    {
                        return "0"; //the window opened but it's html source is not ready.
                    }
                }
			}
			catch (Exception e)
			{
				if (e.Message != null && e.Message.ToUpper().StartsWith("ACC"))
				{
					return "-4";
				}
				else
				{
					throw;
				}
			}
		}

        /// <summary>
        /// Reads the page script variable numberWnd; a missing value (DBNull) or any failure gives
        /// -1.
        /// </summary>
        private int getNumberWnd(IHTMLWindow2 win)
        {
            int ret = -1;
            try
            {
                object retObj = win.GetType().InvokeMember("numberWnd", BindingFlags.GetProperty, null, win, new Object[0]);
                if (retObj != null && !retObj.Equals(DBNull.Value))
                {
                    ret = (int)retObj;
                }
            }
            catch
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// A window is a frame when its self differs from its top; any exception, such as denied
        /// access, counts as not a frame.
        /// </summary>
        protected internal bool winIsFrame(IHTMLWindow2 win)
        {
            bool ret = false;
            try
            {
                if (win.self != win.self.top)
                {
                    ret = true;
                }
            }
            catch
            {
            }
            return ret;
        }

		/// <summary>
		/// Completes opening window newWndNum after its page has loaded. It stops the opener's
		/// polling timer and schedules one last runTimer call, decides modality, numbers the
		/// window, focuses it, applies the MGWINDATA location and size, and returns the window's
		/// MGDATA HTML or null.
		/// </summary>
		protected internal virtual string initNewWindow(bool isModal, int newWndNum, int openerWndNum)
		{
			DOMWndData newMgd = guiManager.getWindowsArrayElement(newWndNum);
			IHTMLWindow2 newWin = newMgd.getWinRef();		
			DOMWndData openerMgd = null;			
			IHTMLWindow2 opener = null;
            IHTMLElement dimensions = null;
            if (winNum == openerWndNum)
            {
                openerMgd = this;
                opener = currWin;
            }
            else
            {
                openerMgd = guiManager.getWindowsArrayElement(openerWndNum);
                opener = openerMgd.getWinRef();
            }
            bool inFrame = winIsFrame(newWin);
			// The 100 ms polling interval is replaced by a single runTimer call after 500 ms.
			if (openerMgd.getNewWinInterval() != -1)
			{
				openerMgd.clearOpenWinTimer();
                object lang = "JScript";
                opener.setTimeout("mainWnd.runTimer(" + ConstInterface.OPENWIN_TIMER + ", false, " + openerMgd.getWinNum() + ")", 500, ref lang);
			}
            // Frames are never modal. A top-level window becomes modal when MGWINDATA contains
            // "<modal>1</modal>", keeps the requested value otherwise, and is not modal when
            // MGWINDATA is missing.
            if (inFrame)
                isModal = false;
            else
            {
                dimensions = newWin.document.all.item("MGWINDATA", 0) as IHTMLElement;
                if (dimensions != null)
                {
                    isModal = dimensions.innerHTML.IndexOf("<modal>1</modal>") > -1 ? true : isModal;
                }
                else
                {
                    isModal = false;
                }
            }
            // Numbering runs in the opener's instance, which becomes the logical opener of the new
            // window.
            openerMgd.initNumbering(false, isModal, newMgd, newWndNum);			
            clientManager.getEventProcessor().setCurrFocussedWnd(newWndNum);
            if (!inFrame)
            {
                int moveX = -1;
                int moveY = -1;
                int sizeH = -1;
                int sizeW = -1;
                if (dimensions != null)
                {
                    // The location block holds top, left, width and height separated by commas.
                    // "<location>50,100,-1,300</location>" gives moveY 50, moveX 100, sizeW -1 and
                    // sizeH 300.
                    string strDimensions = dimensions.innerHTML;
                    string subStrStart = "<location>";
                    string subStrEnd = "</location>";
                    int subStrStartIdx = strDimensions.IndexOf(subStrStart);
                    int subStrEndIdx = strDimensions.IndexOf(subStrEnd);
                    string dimensionsSubStr = strDimensions.Substring(subStrStartIdx + subStrStart.Length, subStrEndIdx - (subStrStartIdx + subStrStart.Length));
                    String[] dims = XMLparser.tokenize(dimensionsSubStr, ",");
                    moveY = int.Parse(dims[0]);
                    moveX = int.Parse(dims[1]);
                    sizeW = int.Parse(dims[2]);
                    sizeH = int.Parse(dims[3]);
                }
                // A single -1 dimension is taken from the opener's body size. With both at -1, the
                // window keeps its size.
                if (sizeH != -1 || sizeW != -1)
                {
                    if (sizeH == -1)
                        // using body because document is wrong (dosn't work - bug in IE */
                        sizeH = ((IHTMLElement2)opener.document.body).clientHeight;
                    if (sizeW == -1)
                        // using body because document is wrong (dosn't work - bug in IE */
                        sizeW = ((IHTMLElement2)opener.document.body).clientWidth;
                    newWin.resizeTo(sizeW, sizeH);
                }
                // A missing position places the window 10 pixels right of and below the opener.
                if (moveY == -1)
                {
                    moveY = ((IHTMLWindow3)opener).screenTop + 10;
                }
                if (moveX == -1)
                {
                    moveX = ((IHTMLWindow3)opener).screenLeft + 10;
                }
                newWin.moveTo(moveX, moveY);
            }
            newMgd.setIsFrameSet(inFrame);
            newMgd.setIsFrame(inFrame);

            // Reset to true after the reuse flags that openWin set.
            newMgd.setDoNullify(true);
			string MGdata;
			try
			{
				MGdata = ((IHTMLElement)newWin.document.all.item("MGDATA", 0)).innerHTML;
			}
			catch
			{
				MGdata = null;
			}
			return MGdata;
		}

		/// <summary>
		/// Numbers a window and links it to its opener. The main window gets script globals
		/// numberWnd, number and tsk set to 0 and mainWnd pointing to itself. A child gets the same
		/// globals with its number, inherits modality from any modal ancestor, and has its first
		/// form's submit disabled. Finally ownerIsModal is set when missing, and any MG_ERRORS
		/// content goes to the error window.
		/// </summary>
		protected internal void initNumbering(bool isMainWnd, bool isModal, DOMWndData newWnd, int newWndNum)
		{
			IHTMLWindow2 newWin = newWnd.getWinRef();
			newWnd.setCanCloseWin(true);
			// A main window without a reference adopts mainWnd.
			if (isMainWnd)
			{
				if (newWin == null)
				{
					newWin = mainWnd;
					newWnd.setWinRef(mainWnd);
				}
				// setting the numberWnd, number and tsk numbers for the main window 
				string execScript = "self.numberWnd = 0; self.number = 0; self.tsk = 0;self.mainWnd = self; ";
				newWin.execScript(execScript, "JScript");
				clientManager.getEventProcessor().setCurrFocussedWnd(0);
				this.isModal = false;
				logicalOpener = null;
                // A parent holding more than one frame marks the main window as part of a
                // frameset.
                if (newWin.parent != null && newWin.parent.frames != null && newWin.parent.frames.length > 1)
                {
                    newWnd.setIsFrameSet(true);
                }
			}
			else
			{
				if (newWnd != null)
				{
					// A window that was already numbered is left as it is.
					if (newWnd.getIsNumberingDone() == true)
					{
						return;
					}
					setIsNumberingDone(true);
					newWnd.setIsNumberingDone(true);
					newWnd.setIsLoaded(false);
					newWnd.setLogicalOpener(this);
					newWnd.debugMode = this.debugMode;
					newWnd.setIsModal(isModal);
					// getModalParent returns -1 when no ancestor is modal; otherwise the child is
					// made modal as well.
					if (newWnd.getIsModal() == false && getModalParent(newWndNum) != -1)
					{
						newWnd.setIsModal(true);
					}
					if (newWin != null)
					{
						// wind.mainWnd = global ref window
						Type type= newWin.GetType();
						object[] args = {mainWnd};
						// The globals are set through IDispatch property puts on the window
						// object.
						type.InvokeMember("mainWnd", BindingFlags.SetProperty, null, newWin, args);
						// wind.numberWnd = wind number.				
						object[] numberWndArgs = { newWndNum};
						type.InvokeMember("numberWnd", BindingFlags.SetProperty, null, newWin, numberWndArgs);
                        // window number
						object[] numberArgs = { newWndNum };
						type.InvokeMember("number", BindingFlags.SetProperty, null, newWin, numberArgs);
						// window task number
						object[] tskArgs = { 0 };
						type.InvokeMember("tsk", BindingFlags.SetProperty, null, newWin, tskArgs);
                        // Below engine major version 7, document-level mouse, click, help and
                        // wheel events are routed to clientManager.
                        if (clientManager.getIEMajorVersion() < 7)
                        {
                            IHTMLDocument3 docTmp = (IHTMLDocument3)newWin.document;
                            docTmp.attachEvent("onclick", clientManager);
                            docTmp.attachEvent("ondblclick", clientManager);
                            docTmp.attachEvent("onmouseover", clientManager);
                            docTmp.attachEvent("onmouseout", clientManager);
                            docTmp.attachEvent("onmousedown", clientManager);
                            docTmp.attachEvent("onmouseup", clientManager);
                            docTmp.attachEvent("onmousemove", clientManager);
                            docTmp.attachEvent("onhelp", clientManager);
                            docTmp.attachEvent("onmousewheel", clientManager);
                        }
                        IHTMLElementCollection forms = newWin.document.forms;

                        if (forms != null && forms.length > 0 && forms.item(0, 0) != null)
                        {
                            // disable form submission
                            newWin.execScript("document.forms[0].onsubmit = new Function(\"return false; \");", "Jscript");
                        }
					}
				}
			}
			// newWnd must not be null here, because getSafeTop is called on it.
			if (newWin != null)
			{
				if (newWin.top != null)
				{
					// notify the new window that it is modal when its parent is modal
					try
					{						
						// Only when reading ownerIsModal fails is it assigned, from the child's
						// modal flag; an existing value is left untouched.
						newWnd.getSafeTop().GetType().InvokeMember("ownerIsModal", BindingFlags.GetProperty, null, newWnd.getSafeTop(), new object[0]);
					}
					catch
					{
						newWnd.getSafeTop().execScript("ownerIsModal = " + ((newWnd.getIsModal() == true) ? "true" : "false") + ";", "JScript");
					}
				}
				// If there are any errors before the actions (for instance 'Remote operation failed')
				// add them to the error window
				IHTMLElement error = newWin.document.all.item("MG_ERRORS", 0) as IHTMLElement;
				// The error HTML is appended to the shared error window.
				if (error != null)
				{					
					this.appendError(error.innerHTML);
				}
			}
		}

		/// <summary>
		/// Attaches mouse-move and mouse-over handlers to the five fixed toolbar element names when
		/// they exist in the document.
		/// </summary>
		private void setMouseMove2VCR_EDIT()
		{
			IHTMLElementCollection all = currWin.document.all;
			string[] ctrlList = {"MG_VCR", "MG_EDIT", "MG_CANCEL", "MG_EXIT", "MG_QUIT"};
			IHTMLElement2 curr = null;
			for (int i = 0; i < ctrlList.Length; i++)
			{
				curr = all.item(ctrlList[i], 0) as IHTMLElement2;
				if (curr != null)
				{
					curr.attachEvent("onmousemove", clientManager);
					curr.attachEvent("onmouseover", clientManager);
				}
			}
		}

		/// <summary>
		/// Adds msg to guiManager's error buffer and inserts it into the error list window. When
		/// that window is missing or closed, a new one named __MG_Errors is opened with an empty
		/// list "errors", and the message goes in at the start of the list; otherwise it goes at
		/// the end.
		/// </summary>
		private void appendError(string msg)
		{
			IHTMLElement parent = null;
			IHTMLWindow2 errorWnd = guiManager.getErrorWnd();
			IHTMLDocument2 errorDoc = guiManager.getErrorDoc();
			string cmd = "BeforeEnd";
			StringBuilder html = guiManager.getHtmlError();
            html.Append(msg);
            if (errorDoc == null || errorWnd == null || errorWnd.closed)
            {
                errorWnd = mainWnd.open("", "__MG_Errors", ConstInterface.WND_FEATURES + ", top=0, width=300", false);
                errorDoc = errorWnd.document;
                guiManager.setErrorWnd(errorWnd);
                guiManager.setErrorDoc(errorDoc);
                errorDoc.write("<HTML><HEAD><TITLE>Magic errors</TITLE></HEAD><BODY><OL ID=errors></OL></BODY></HTML>");
                cmd = "AfterBegin";
            }
			parent = errorDoc.all.item("errors", 0) as IHTMLElement;
			parent.insertAdjacentHTML(cmd, msg);
			errorDoc.parentWindow.focus();
		}

		/// <summary>
		/// Number of the nearest logical opener that is modal, or -1. If window 3 was opened by 2
		/// and 2 by modal window 1, the result is 1. Window 0 and windows with no live opener give
		/// -1.
		/// </summary>
		protected internal int getModalParent(int winNum)
		{
            if (winNum == 0)
            {
                return -1;
            }
			int openerNo = getOpenerByNumber(winNum);
            if (openerNo == -1)
            {
                return -1;
            }
            if (isWndModal(openerNo))
            {
                return openerNo;
            }
            return getModalParent(openerNo);
		}

		/// <summary>
		/// False for an unregistered window.
		/// </summary>
		private bool isWndModal(int winNum)
		{
			DOMWndData mgd = guiManager.getWindowsArrayElement(winNum);
            if (mgd == null)
            {
                return false;
            }
			return mgd.getIsModal();
		}

		/// <summary>
		/// Number of the window's logical opener. An unregistered or closed window, or one without
		/// an opener, gives -1; an exception is logged and also gives -1.
		/// </summary>
		protected internal int getOpenerByNumber(int winNum)
		{
		    DOMWndData mgd = guiManager.getWindowsArrayElement(winNum);
            try
            {
                if (mgd == null || mgd.getWinRef() == null || mgd.getWinRef().closed || mgd.getLogicalOpener() == null)
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                clientManager.writeErrorToLog("getOpenerByNumber: for window " + winNum, e);
                return -1;
            }
			return mgd.getLogicalOpener().getWinNum();
		}

		/// <summary>
		/// Polls the XML island islandId in window newWndNum. It returns "-2" when the window is
		/// closed or the confirm is declined, "0" while the island is not complete or has no
		/// document or XML, and otherwise "-1,&lt;tagList&gt;,&lt;xml&gt;". For example, tagList
		/// "a;b" and xml "&lt;r/&gt;" give "-1,a;b,&lt;r/&gt;". tagList stays "" unless getTagList
		/// is set.
		/// </summary>
		protected internal string isIslandLoadComplete(string islandId, int newWndNum, bool confirmWait, int openerWndNum, string confirmMsg, bool getTagList)
        {
            IHTMLWindow2 newGi = null;
            DOMWndData newMgd = null;
            IHTMLElement elmnt = null;
            string ret = null;
            bool result = false;
            string tagList = "";
            if (newWndNum == this.winNum)
            {
                newGi = currWin;
                newMgd = this;
            }
            else
            {
                newMgd = guiManager.getWindowsArrayElement(newWndNum);
                newGi = newMgd.getWinRef();
            }
            if (newMgd == null || newGi == null || newGi.closed)
            {
                //window already closed by User request.
                guiManager.setInOpenWinVal(false);
                return "-2";
            }
            // As in isLoadComplete, the check runs in the opener's instance.
            if (this.winNum != openerWndNum)
            {
                return guiManager.getWindowsArrayElement(openerWndNum).isIslandLoadComplete(islandId, newWndNum, confirmWait, openerWndNum, confirmMsg, getTagList);
            }
            if (confirmWait)
            {
                if (!winIsFrame(newGi))
                {
                    newGi.moveTo(10, 10);
                }
                result = newGi.confirm(confirmMsg);
                if (!result)
                {
                    guiManager.setInOpenWinVal(false);
                    return "-2";
                }
            }
            elmnt = newGi.document.all.item(islandId, 0) as IHTMLElement;
            if (elmnt == null || !((IHTMLElement2)elmnt).readyState.Equals("complete") || elmnt.getAttribute("documentElement", 0) == null || elmnt.getAttribute("xml", 0) == null || ((string)elmnt.getAttribute("xml", 0)).Equals(""))
            {
                return "0";
            }
            ret = (string)(elmnt.getAttribute("xml", 0));
            if (getTagList)
            {
                tagList = (string)(elmnt.getAttribute("tagList", 0));
            }
            return "-1" + "," + tagList + "," + ret;
        }

        /// <summary>
        /// Checks every XML element in window newWndNum whose src contains "/MG" and ".xml". Any
        /// such island that is not complete, or has no document or XML text, gives "0"; otherwise
        /// the result is "-1". A document without matching islands also gives "-1". The "-2" result
        /// of a declined confirm clears the in-open-window flag.
        /// </summary>
        protected internal virtual string allIslandsLoadComplete(int newWndNum, bool confirmWait, int openerWndNum, string confirmMsg)
        {
            IHTMLWindow2 newGi = null;
            DOMWndData newMgd = null;
            bool result = false;
            IHTMLElement elmnt = null;
            string entAttr = null;
            IHTMLElementCollection xmlList = null;
            if (newWndNum == this.winNum)
            {
                newGi = currWin;
                newMgd = this;
            }
            else
            {
                newMgd = guiManager.getWindowsArrayElement(newWndNum);
                newGi = newMgd.getWinRef();
            }

            if (this.winNum != openerWndNum)
            {
                return guiManager.getWindowsArrayElement(openerWndNum).allIslandsLoadComplete(newWndNum, confirmWait, openerWndNum, confirmMsg);
            }
            if (confirmWait)
            {
                if (!winIsFrame(newGi))
                {
                    newGi.moveTo(10, 10);
                }
                result = newGi.confirm(confirmMsg);
                if (!result)
                {
                    guiManager.setInOpenWinVal(false);
                    return "-2";
                }
            }
            xmlList = (IHTMLElementCollection)newGi.document.all.tags("XML");
            for(int i= 0 ; i < xmlList.length ; i++)            
            {
                elmnt = xmlList.item(i, 0) as IHTMLElement;
                if (elmnt == null)
                {
                    return "0";
                }
                entAttr = elmnt.getAttribute("src", 0) as string;
                if (entAttr != null && entAttr.IndexOf("/MG") != -1 && entAttr.IndexOf(".xml")!= -1)
                {
                    if (!((IHTMLElement2)elmnt).readyState.Equals("complete"))
                    {
                        return "0";
                    }
                    if (elmnt.getAttribute("documentElement", 0) == null || elmnt.getAttribute("xml", 0) == null || ((string)elmnt.getAttribute("xml", 0)).Equals(""))
                    {
                        return "0";
                    }
                }
            }
            return "-1";
        }

        /// <summary>
        /// Walks the given control ids. It checks their types in debug mode, sets cancelProcessing
        /// on types 'M' and 'O', and optionally routes onresize to clientManager. ctrlIds must hold
        /// at least one id, because the first is read before the loop test.
        /// </summary>
        protected internal void setNumberToControl(int[] ctrlIds, char ctrlType, bool addResizeHandler)
        {
            int ctrlIdx = 0;
            do
            {
                int id = ctrlIds[ctrlIdx];
                IHTMLElement htmlElmnt = getCtrlById(id, 0) ;
                if (debugMode > 0 && !(isTheSameType(id, ctrlType)))
                {
                    abortOnError("The type of control " + "TO_BE_COMPLETED" + " has to be of type " + getCtrlTypeFullName(ctrlType));
                }
                if (ctrlType == 'M' || ctrlType == 'O') 
                {
                    getCtrlById(id, 0).setAttribute("cancelProcessing", true, 0);
                }
				if (addResizeHandler)
				{
					((IHTMLElement2)getCtrlById(id, 0)).attachEvent("onresize", clientManager);
				}
				ctrlIdx++;
			} while(ctrlIdx < ctrlIds.Length);
        }

        /// <summary>
        /// Readable type name for the debug alert in setNumberToControl; an unknown letter gives
        /// null.
        /// </summary>
        private string getCtrlTypeFullName(char type)
        {
            string ret = null;
            switch (type)
            {
                case 'B':
                    ret = ConstInterface.CTRL_HTMLTYPE_BUTTON;
                    break;
                case 'C':
                    ret = ConstInterface.CTRL_HTMLTYPE_CHECKBOX;
                    break;
                case 'R':
                    ret = ConstInterface.CTRL_HTMLTYPE_RADIO;
                    break;
                case 'S':
                    ret = ConstInterface.CTRL_HTMLTYPE_SELECT + "or" + ConstInterface.CTRL_HTMLTYPE_SELECT_MULT
                        + "or" + ConstInterface.CTRL_HTMLTYPE_SELECT_ONE;
                    break;
                case 'T':
                    ret = ConstInterface.CTRL_HTMLTYPE_TEXT;
                    break;
                case 'L':
                    ret = ConstInterface.CTRL_HTMLTYPE_TEXT;
                    break;
                case 'A':
                    ret = ConstInterface.CTRL_HTMLTYPE_TABLE;
                    break;
                case 'I':
                    ret = ConstInterface.CTRL_HTMLTYPE_IMG;
                    break;
                case 'H':
                    ret = ConstInterface.CTRL_HTMLTYPE_ANCHOR + "or" + ConstInterface.CTRL_HTMLTYPE_DIV;
                    break;
                case 'M':
                    ret = ConstInterface.CTRL_HTMLTYPE_IFRAME;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 'O' accepts any control, 'L' is compared as 'T', and a missing or unclassified ('N')
        /// control never matches.
        /// </summary>
        private bool isTheSameType(int ctrlIdx, char expectedType)
        {
            if (expectedType == 'O')
            {
                return true;
            }
            if (getCtrlById(ctrlIdx, 0) == null)
            {
                return false;
            }
            char currType = getCtrlType(ctrlIdx, null);
            if (currType == 'N')
            {
                return false;
            }
            if (expectedType == 'L')
            {
                expectedType = 'T';
            }
            if (currType != expectedType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the prefixed message in an alert in the current window; it throws nothing and does
        /// not stop processing.
        /// </summary>
        protected internal void abortOnError(string msg)
		{
            msg = "Magic's Browser Client Internal Error: \n " + msg;
		    currWin.alert(msg);
        }

		/// <summary>
		/// Inner HTML of the MGWINDATA element of window winNum, or "" when the window or element
		/// is missing.
		/// </summary>
		protected internal virtual string getWinDataXml(int winNum)
		{
			string ret = "";
			IHTMLElement winData = null;
            if (winNum == getWinNum())
            {
                winData = currWin.document.all.item("MGWINDATA", 0) as IHTMLElement;
            }
            else
            {
                DOMWndData mgd = guiManager.getWindowsArrayElement(winNum);
                if (mgd != null && mgd.getWinRef() != null)
                    winData = mgd.getWinRef().document.all.item("MGWINDATA", 0) as IHTMLElement;
            }
			if (winData != null)
				ret = winData.innerHTML;
			return ret;
		}

		/// <summary>
		/// For a window that is a frame, finds the same window among its parent's frames and
		/// returns its name; otherwise "".
		/// </summary>
		protected internal virtual string getFrameName(int winNum)
		{
		    DOMWndData mgd = guiManager.getWindowsArrayElement(winNum);
            if (mgd != null && mgd.getWinRef() != null && winIsFrame(mgd.getWinRef()))
            {
                IHTMLWindow2 parent = mgd.getWinRef().parent;
                IHTMLFramesCollection2 frames = parent.frames;
                for (int i = 0; i < frames.length; i++)
                {
                    object index = i;
                    IHTMLWindow2 currFrame = frames.item(ref index) as IHTMLWindow2;
                    if (currFrame != null && currFrame == mgd.getWinRef())
                        return currFrame.name;
                }            
            }
            return "";
		}

		/// <summary>
		/// True when the current window's top frame tree contains a leaf frame whose script
		/// variable number is 0.
		/// </summary>
		protected internal virtual bool frameIsInMainWin()
		{
			IHTMLFramesCollection2 safeTopFrames = currWin.top.frames;
            return findInFrameSet(safeTopFrames) != null;            
		}

        /// <summary>
        /// Depth-first search that descends into frames holding frames and tests only leaf frames.
        /// </summary>
        private IHTMLWindow2 findInFrameSet(IHTMLFramesCollection2 frameSet)
        {
            IHTMLWindow2 found = null;
            for (int i = 0; i < frameSet.length && found == null; i++)
            {
                object index = i;
                IHTMLWindow2 currFrame = frameSet.item(ref index) as IHTMLWindow2;
                if (currFrame  != null)
                {
                    if (currFrame.frames != null && currFrame.frames.length > 0)
                    {
                        found = findInFrameSet(currFrame.frames);
                    }
                    else
                    {
                        // found the last frame
                        int num = -1;
                        // A frame without a readable number variable is treated as -1.
                        try
                        {
                            num = (int)currFrame.GetType().InvokeMember("number", System.Reflection.BindingFlags.GetProperty, null, currFrame, new object[0]);

                        }
                        catch
                        {
                            num = -1;
                        }
                        if (num == 0) //this frame belongs to MG main window
                        {
                            found = currFrame;
                        }
                    }
                }
            }
            return found;
        }

		/// <summary>
		/// Nearest ancestor carrying a "number" attribute. The climb stops with null when the
		/// parent's tag is BODY or HTML, compared against the constants as written.
		/// </summary>
		protected internal virtual IHTMLElement getMagicParent(IHTMLElement source)
		{
            IHTMLElement ret = null;
            if (source != null && source.parentElement != null)
            {
                IHTMLElement parent = source.parentElement;
                String parentTag = parent.tagName;
                if (parentTag == null || parentTag.Equals(ConstInterface.CTRL_HTMLTYPE_BODY) ||
                        parentTag.Equals(ConstInterface.CTRL_HTMLTYPE_HTML))
                {
                    return null;
                }
                // Expects getAttribute to return DBNull for a missing attribute, which is the
                // value tested here.
                Object numberObj = parent.getAttribute("number", 0);
                if (!numberObj.Equals(DBNull.Value))
                {
                    return parent;
                }
                else
                {
                    return getMagicParent(parent);
                }
            }
			return ret;
		}

		protected internal virtual int getWinNum()
		{
			return winNum;
		}

		/// <summary>
		/// Queues a command in the collection created by the constructor.
		/// </summary>
		protected internal virtual void addCSCommand(int cmdType, object[] args)
		{
			commands.addCSCommand(cmdType, args);
		}

		protected internal virtual void addCollection(GUICmdsCollection list)
		{
			commands.addCollection(list);
		}

		/// <summary>
		/// Runs the queued commands against this window instance.
		/// </summary>
		protected internal virtual void execute()
		{
			commands.execute(this);
		}

		/// <summary>
		/// Returns the current window reference. Once per verify cycle, and never on the client's
		/// own thread (ClientManager.isMagicThread), it probes the reference by reading closed. If
		/// the probe throws, it tries to regain the window by calling open("", name) from the event
		/// window, using the registered window name or frame name.
		/// </summary>
		protected internal IHTMLWindow2 getWinRef()
		{
            if (this.currWin__NEVER_ACCESS_DIRECTLY_USE_SETTER_GETTER != null && !isVerified() && !ClientManager.isMagicThread())
            {
                try
                {
                    // A successful probe sets verified, so later calls skip it until resetVerify.
                    bool closed = this.currWin__NEVER_ACCESS_DIRECTLY_USE_SETTER_GETTER.closed;
                    setVerify();
                }
                catch (Exception e)
                {
                    clientManager.writeErrorToLog("getWinRef: error while verifying window " + winNum, e);
                    IHTMLWindow2 currEventWin = clientManager.getEventWindow();
                    IHTMLWindow2 newWin = null;

                    //search for a new reference to the window
                    if (currEventWin == null)
                    {
                        clientManager.writeErrorToLog("getWinRef: no src window exists while trying to verify window " + winNum, null);
                    }
                    else
                    {
                        try
                        {
                            // The name comes from the MGData entry of this window number: the
                            // window name first, then the frame name.
                            MGData currMgData = clientManager.getMgDataTab().getMGData(winNum);
                            string name = currMgData.getWinName();
                            if (name == null || name.Length == 0)
                            {
                                name = currMgData.getFrameName();
                            }
                            if (name == null || name.Length == 0)
                            {
                                clientManager.writeErrorToLog("getWinRef: no frame name found while trying to verify window " + winNum, null);
                            }
                            else
                            {
                                // open with an empty URL and an existing name returns the window
                                // that already has that name.
                                newWin = currEventWin.open("", name, "", false);
                            }
                        }
                        catch
                        {
                            clientManager.writeErrorToLog("getWinRef: failed to recover error while verifying window " + winNum, null);
                        }
                    }
                    // verified is not set after recovery, so the next call probes the new
                    // reference again.
                    if (newWin != null)
                    {
                        this.currWin__NEVER_ACCESS_DIRECTLY_USE_SETTER_GETTER = newWin;
                    }
                }
            }
            return this.currWin__NEVER_ACCESS_DIRECTLY_USE_SETTER_GETTER;
		}

		/// <summary>
		/// Stores through the currWin property; the verified flag keeps its value.
		/// </summary>
		protected internal void setWinRef(IHTMLWindow2 newWin)
		{
			this.currWin = newWin;
		}
	
		protected internal void setDoNullify(bool val)
		{
			doNullify = val;
		}

		protected internal bool getDoNullify()
		{
			return doNullify;
		}

		/// <summary>
		/// -1 means no open-window polling interval is running.
		/// </summary>
		protected internal virtual int getNewWinInterval()
		{ 
			return newWinInterval;
		}

		protected internal void setNewWinInterval(int newInterval)
		{
			newWinInterval = newInterval;
		}

		protected internal bool getIsFrameSet()
		{
			return isFrameSet;
		}

        protected internal void setIsFrameSet(bool newVal)
		{
			isFrameSet = newVal;
		}

		protected internal bool getIsFrame()
		{
			return isFrame;
		}

        protected internal void setIsFrame(bool newVal)
		{
			isFrame = newVal;
		}

		protected internal void setIsNumberingDone(bool newVal)
		{
			isNumberingDone = newVal;
		}

		protected internal bool getIsNumberingDone()
		{
			return isNumberingDone;
		}

		protected internal void setIsLoaded(bool newVal)
		{
			isLoaded = newVal ;
		}

		protected internal bool getIsLoaded()
		{
			return isLoaded;
		}

		protected internal void setIsModal(bool newVal)
		{
			isModal = newVal;
		}

		protected internal bool getIsModal()
		{
			return isModal;
		}

		protected internal void setLogicalOpener(DOMWndData opener)
		{
			logicalOpener = opener;
		}

		protected internal DOMWndData getLogicalOpener()
		{
			return logicalOpener;
		}

		/// <summary>
		/// Finds frameName in the frame tree of each registered window and returns the window index
		/// followed by the frame path; window 2 with "B" inside "A" gives "2$%$A$%$B". The first
		/// index that yields a path wins, and an empty name or no match gives null.
		/// </summary>
		protected internal string getPathToFrame(string frameName)
		{
		    string retVal = null;
		    if (frameName != null && frameName != "")
		    {
		        // look for the frame in win's frame collection
		        for (int i = 0; i < guiManager.getWindowsArraySize() && retVal == null; i++)
		        {
		            try
		            {
		                IHTMLWindow2 safeTop = null;
		                DOMWndData mgd = guiManager.getWindowsArrayElement(i);
                        if (mgd != null)
                        {
                            safeTop = mgd.getSafeTop();
                        }
		                if (safeTop != null && safeTop.frames != null)
		                {
                            // Slot 1 of findFrameWnd's result is the path, which stays null when
                            // the frame is not found.
                            retVal = (String)findFrameWnd(safeTop, frameName, true)[1];                            
		                }
		                if (retVal != null)
                            retVal = "" + i + retVal;                        
		            }
		            catch
		            {
		                retVal = null;
		            }
		        }
		    }
		    return retVal;
		}


		/// <summary>
		/// Opens the control's href, normalized by checkURL, in the window named by its target
		/// attribute.
		/// </summary>
		protected internal void openNewBrowserWindowURLctrl(int ctrlIdx, int wndNum)
		{
			IHTMLElement ctrl = null;
			string href = null;
            IHTMLWindow2 win = getWin(wndNum);
            ctrl = getCtrlById(ctrlIdx, 0);
            href = (string)ctrl.getAttribute("href", 0);
            string url = checkURL(href);
            openNewBrowserWindowURL(url, (string)ctrl.getAttribute("target", 0), wndNum);
		}

		/// <summary>
		/// URLs starting with "javascript:" (any case) have everything after the first colon run as
		/// script in window wndNum, ignoring errors; "javascript:foo()" runs "foo()". Other URLs
		/// open in a new window when no target is given, or in the named target window or frame.
		/// </summary>
		protected internal void openNewBrowserWindowURL(string url, string frameName, int wndNum)
		{
			string rect = ConstInterface.WND_FEATURES;
            if (url.ToLower().IndexOf("javascript:") == 0)
		    {
                IHTMLWindow2 win = getWin(wndNum);
                if (win == null || win.closed)
                {
                    return;
                }
                //trim the javascript:
                int javascriptIdx = url.IndexOf(":");
                // A URL made only of "javascript:" has nothing after the colon and runs nothing.
                int length = url.Length;
                if (length > javascriptIdx)
                {
                    try
                    {
                        string cmd = url.Substring(javascriptIdx + 1);
                        (getWin(wndNum)).execScript(cmd, "JScript");
                    }
                    catch
                    {
                    }
                }
		    }
		    else
		    {
		        // isAstra() opens new windows with the full feature string.
		        if (frameName == null || frameName == "")
		        {
		            if (clientManager.isAstra())
                        rect = ConstInterface.WND_FEATURES_FULL;
                    currWin.open(url, "", rect, false);
		        }
		        else
		        {
		            // check that this window is open, and mark it as such
		            int numOfWnd = clientManager.getMgDataTab().locateWindow(frameName);
		            // A target that names a registered window other than 0 is marked not closable,
		            // so abortClose leaves it open.
		            if (numOfWnd > 0)
		            {			    
                        DOMWndData openClose = null;
                        if (guiManager.getWindowsArraySize() > numOfWnd)
                        {
                            openClose = guiManager.getWindowsArrayElement(numOfWnd);
                        }
                        if (openClose != null)
                        {
                            openClose.setCanCloseWin(false);
                        }
		            }
		            (getWin(wndNum)).open(url, frameName, "", false);
		        }
		    }
		}

        protected internal string checkURL(string url)
        {
            if (url.IndexOf("www.") == 0)
            {
                return "http:\\\\" + url;
            }
            else if (url.IndexOf(":") == 1)
            {
                // For "C:\a.htm" the result is "file:\\C:\a.htm".
                return "file:\\\\" + url;
            }
            return url;
        }

		/// <summary>
		/// True when getFrameWnd finds a frame with that name in any registered window.
		/// </summary>
		protected internal bool frameExists(string frameName)
		{
            bool ret = true;
            if (getFrameWnd(frameName) == null)
			{
				ret = false;
			}
            return ret;
		}

		protected internal int obtainFocus(int newWinNum, bool preventFocus)
		{
			return clientManager.getEventProcessor().obtainFocus(newWinNum, preventFocus);
		}

		/// <summary>
		/// A window number with no reference counts as closed.
		/// </summary>
		protected internal bool isWndClosed(int numWnd)
		{
            IHTMLWindow2 win = getWin(numWnd);
            if (win == null)
			{
				// the window is closed and the reference deleted
				return true;
			}
			else
			{
				return win.closed;
			}
		}

        protected internal bool getControlToClickBegin()
        {
            return controlToClickBegin;
        }

        protected internal void setControlToClickBegin(bool val)
        {
            controlToClickBegin = val;
        }

        /// <summary>
        /// Appends a click entry to the queue of window winNum, which may be another instance. A
        /// null entry at the tail blocks pushing. Under isAstra() the queue stops at
        /// maxNumofstoredClicks. An entry equal to the last one in name, number and task is not
        /// added again.
        /// </summary>
        protected internal void pushControlToClick(string name, string num, string tsk, int winNum)
        {
            DOMWndData mgRef = guiManager.getWindowsArrayElement(winNum);
            controlDetails currEntry = null;
            int queueSize = 0;
            if (mgRef != null)
            {
                // getControlToClick is read on the target instance, so the queue belongs to window
                // winNum and not necessarily to this one.
                queueSize = mgRef.getControlToClick().Count;
                if (queueSize != 0)
                    if (mgRef.getControlToClick()[queueSize - 1] == null)
                        return;
                if (!clientManager.isAstra() || queueSize < ConstInterface.maxNumofstoredClicks)
                {
                    //if the control is not already in the queue, push it
                    currEntry = mgRef.getControlDetails4Idx(queueSize - 1);
                    // With an empty queue the index is -1 and getControlDetails4Idx returns null,
                    // so the first entry is always added.
                    if (currEntry == null || !currEntry.name.Equals(name) || !currEntry.number.Equals(num) || !(currEntry.tskId.Equals(tsk)))
                    {
                        mgRef.getControlToClick().Add(new controlDetails(name, num, tsk));
                        mgRef.setControlToClickBegin(true);
                    }
                }
            }
        }

        /// <summary>
        /// A negative index gives null; other indexes must lie inside the queue.
        /// </summary>
        protected internal controlDetails getControlDetails4Idx(int idx)
        {
            if (idx < 0)
                return null;
            return (controlDetails)controlToClick[idx];
        }

        protected internal ArrayList getControlToClick()
        {
            return controlToClick;
        }

        protected internal void resetControlToClick()
        {
            controlToClick.Clear();
        }
		
		/// <summary>
		/// Changes the cursor of window numWindow through its own instance. A missing reference or
		/// document does nothing, and SystemException (including COM errors) is swallowed.
		/// </summary>
		protected internal void setCursorNow(int numWindow, string cursorForm)
		{
			DOMWndData dom = guiManager.getWindowsArrayElement(numWindow);
			try 
			{
                if (dom.getWinRef() == null || dom.getWinRef().document == null)
					return;
				dom.setCursorNow(cursorForm);
			} 
			catch (SystemException e) 
			{
			}
		}

		/// <summary>
		/// Sets the system cursor for "wait" or "hand", restores the saved one for "default", and
		/// leaves other names with no cursor change. It then sends a wait flag through the
		/// document's IOleCommandTarget.Exec with the MSHTML command group, and moves the pointer
		/// 100 pixels right and back, ending where it started.
		/// </summary>
		private void setCursorNow(string cursorForm)
		{
            IOleCommandTarget cmdTarget;
			Guid CGID_MSHTML = new Guid("DE4BA900-59CA-11CF-9592-444553540000");
			object pvaIn = null;
			object pvaOut = null;
			int intCursor = 0;
			bool isWait = false;
			cmdTarget = (IOleCommandTarget)currWin.document;
			if (cmdTarget != null)
			{
				switch (cursorForm)
				{
					case "default":
						intCursor = prevCursor;
						isWait = false;
						break;

					case "wait":
						intCursor  = Win32API.LoadCursor(0, Win32API.IDC_WAIT);
						isWait = true;
						break;

					case "hand":
						intCursor  = Win32API.LoadCursor(0, Win32API.IDC_HAND);
						isWait = true;
						break;

					default:
						isWait = false;
						break;
				}
				// Only a loaded cursor is set. The handle returned by SetCursor is kept so
				// "default" can restore it.
				if (intCursor > 0)
				{
					prevCursor = Win32API.SetCursor(intCursor);
				}
				pvaIn = isWait;
				cmdTarget.Exec(ref CGID_MSHTML, 2420, 0, ref pvaIn, ref pvaOut);
				Point ptCursor = Cursor.Position;
				Cursor.Position = new Point(ptCursor.X + 100, System.Windows.Forms.Cursor.Position.Y);
				Cursor.Position = new Point(System.Windows.Forms.Cursor.Position.X - 100, System.Windows.Forms.Cursor.Position.Y);
			}
		}

		protected internal void runMagicTimer(int seconds, bool isIdleTimer, int winNum)
		{
			object lang = null;
			DOMWndData dom = null;
			string description = null;
            // Idle timers always run on window 0, whatever winNum was passed.
            if (isIdleTimer)
            {
                //the recalc should work on the main window
                winNum = 0;
            }
            dom = guiManager.getWindowsArrayElement(winNum);
			description = "mainWnd.runTimer(" + seconds + ", " + (isIdleTimer ? "true" : "false") + ", " + winNum + ")";
			lang = "JScript";
			// Example: 5 seconds on window 3 sets a 5000 ms interval running "mainWnd.runTimer(5,
			// false, 3)". The id is stored in the target instance's Timers list so deleteTimers
			// can clear it.
			int id = dom.getWinRef().setInterval(description, seconds * 1000, ref lang);
			dom.Timers.Add(id);
		}

		/// <summary>
		/// Clears every stored interval on the current window and empties the list.
		/// </summary>
		protected internal void deleteTimers()
		{
			int sumTimers = Timers.Count;
			for (int i = 0; i < sumTimers; i++)
			{
				currWin.clearInterval((int)Timers[i]);
			}
			Timers.Clear();
		}

		/// <summary>
		/// Finds the instance that owns win through the script variable numberWnd and deletes its
		/// timers. This happens only when that instance has abortFlag set, or when its logical
		/// opener's window is closed and mainWnd is set. A window without numberWnd is left alone.
		/// </summary>
		protected internal void closeDOMReferences(IHTMLWindow2 win)
		{
			object numWnd= null;
			DOMWndData mgd = null;
			try
			{
				numWnd = win.GetType().InvokeMember("numberWnd", BindingFlags.GetProperty, null, win, new object[0]);
			}
			catch
			{
			}
			if (numWnd == null)
			{
				return;
			}
			mgd = guiManager.getWindowsArrayElement((int) numWnd);
            if (mgd != null)
			{
                if (mgd.getAbortFlag() || (mgd.getLogicalOpener() != null && mgd.getLogicalOpener().getWinRef() != null && mgd.getLogicalOpener().getWinRef().closed && mgd.mainWnd != null))
                {
				    mgd.deleteTimers();
                }
			}
		}

		/// <summary>
		/// Moves window winNum to url. In a reversible abort with no target frame, it replaces the
		/// window's location, blurring and refocusing around it for hypertext sources. With a
		/// frame, it closes the window unless the frame is that window, then navigates the frame.
		/// In a non-reversible abort, it closes the window and opens url from the main window, or
		/// in the frame.
		/// </summary>
		protected internal void abortURL(string url, int winNum, bool nonReversibleExit, string frameName, bool evtSrcHyperText)
		{
			IHTMLWindow2 win = null, moveWin;
			int x, y;
			string movements;
			IHTMLWindow2 frameWin = getFrameWnd(frameName);
			DOMWndData dom = null;
			url = checkURL(url);
			win = getWin(winNum);
			dom = guiManager.getWindowsArrayElement( winNum);
			if (!nonReversibleExit)
			{
				if (frameWin == null)
				{
					dom.setIsAborting(true);
					// Blur and focus around location.replace apply only when the event came from a
					// hypertext control.
					if (evtSrcHyperText)
					{
						win.blur();
					}
					win.location.replace(url);
					if (evtSrcHyperText)
					{
						win.focus();
					}
				}
				else
				{
					object numWnd = null;	
					try
					{
						numWnd = frameWin.GetType().InvokeMember("numberWnd", BindingFlags.GetProperty, null, frameWin, new object[0]);					
					}
					catch 
					{
					}
					// A frame that is the window being aborted is only navigated, not closed.
					if (numWnd == null || (int)numWnd != winNum)
					{
						abortClose(winNum);
					}
					frameWin.location.replace(url);
					return;
				}
			}
			else
			{
				// The new window copies the old one's size and position when the old window lies
				// on screen. A window at 100,200 with an 800x600 body adds height=600, width=800,
				// left=100 and top=176, which is 24 pixels higher.
				moveWin = mainWnd;
				movements = ConstInterface.WND_FEATURES_FULL;
				x = ((IHTMLWindow3)win).screenLeft;
				y = ((IHTMLWindow3)win).screenTop;
                if (x < win.screen.availWidth && y < win.screen.availHeight)
                {
                    movements = movements + ", height=" +  ((IHTMLElement2) win.document.body).clientHeight + ", " +
                        "width=" + ((IHTMLElement2) win.document.body).clientWidth + ", " + "left=" + ((IHTMLWindow3)win).screenLeft + ", " +
                        "top=" + (((IHTMLWindow3)win).screenTop - 24);
                }
				abortClose(winNum);
				if (frameWin == null)
				{
					moveWin.open(url, "", movements, false);
				}
				else
				{
					frameWin.location.replace(url);
				}
			}
		}

		/// <summary>
		/// Replaces the main window's content with html. A main window whose parent has no frames
		/// navigates to "about:" plus html and is marked as aborting. A main window with a parent
		/// writes the printable HTML into the parent document and sets abortFlag. Otherwise the
		/// window's own document is written. The appletDestroyed script flag is set first in the
		/// current window.
		/// </summary>
		protected internal void abortHTML(string html, int wndNmbr, string frameName)
		{
			IHTMLWindow2 win = null;
			DOMWndData dom = null;
			string htmlString = null;
            IHTMLWindow2 frameWin = getFrameWnd(frameName);
            win = mainWnd;
            dom = guiManager.getWindowsArrayElement(0);
            currWin.execScript("appletDestroyed = true", "JScript");
			if (win != null && win.parent != null && win.parent.frames != null && win.parent.frames.length == 0)
			{
				closeDOMReferences(win);
				win.location.replace("about:" + html);
				dom.setIsAborting(true);
				return;
			}
			else if (win != null && win.parent != null)
			{
				abortFlag = true;
				closeDOMReferences(win.parent);
				htmlString = guiManager.makePrintableHtml(html);
				win.execScript("parent.document.write(\"" + htmlString + "\");parent.document.close();", "JScript");
				return;
			}
			else if (win != null)
			{
				abortFlag = true;
				closeDOMReferences(win);
				htmlString = guiManager.makePrintableHtml(html);
				win.execScript("document.write(\"" + htmlString + "\");document.close();", "JScript");
				return;
			}
			return;
		}

		/// <summary>
		/// Closes window winNum. It returns true only when the window was closed.
		/// </summary>
		protected internal bool abortClose(int winNum)
		{	
            DOMWndData dom = guiManager.getWindowsArrayElement(winNum);
            // On engines below major version 7, a frame is not closed from inside an event unless
            // setMagicEventAbortWin was called; the release is only recorded.
            if (clientManager.getIEMajorVersion() < 7 && dom.getIsFrame() && !dom.isMagicEventAbortWin())
            {
                /* one doesnt destroy a window inside the event handler.
                 * so mark it to be destroyed and wait until we have a callback that
                 * originates from anything except of events.
                 */
                AlreadyRelease = true;
                return false;
            }
            IHTMLWindow2 win = getWin(winNum);
            bool fWinIsFrame = false;
			if (win == null || win.closed)
			{
				return false;
			}
			dom.setIsAborting(true);		
            closeDOMReferences(win);
            // Window 0, frames, windows marked not closable and windows without an opener stay
            // open; only their controls are released. Because of short-circuit evaluation,
            // fWinIsFrame is computed only when winNum is not 0.
            if (winNum == 0 || (fWinIsFrame = winIsFrame(win)) || !dom.getCanCloseWin() || win.opener == null)
            {
                // A frame has its onunload handler removed before its controls are released.
                if (fWinIsFrame)
                {
                    try
                    {
                        dom.execGenralJsCommand("window.onunload = null;", false);
                    }
                    catch
                    {
                    }                    
                }
                tryToReleaseControls();
                AlreadyRelease = true;
                // Window 0 is closed only when the environment asks for it; otherwise the body is
                // emptied and false is returned.
                if (winNum == 0 && clientManager.getEnvironment().getSpecialCloseBCMainWinOnClosingTsk())
                {
                    win.close();
                    return true;
                }
				win.document.body.innerHTML = ConstInterface.EMPTY_STR; 
                return false;
            }
            // The close time in milliseconds since midnight is stored in guiManager before the
            // window closes.
            guiManager.setAfterCloseWin(DateTime.Now.TimeOfDay.TotalMilliseconds);
            tryToReleaseControls();
            win.close();
            return true;
		}

		/// <summary>
		/// Value of parameter parmName in url, up to the next "&amp;" or the end. For "a=1&amp;b=2"
		/// and "b", the result is "2". A null argument or a missing parameter gives null.
		/// </summary>
		private string cutURLParm(string parmName, string url)
		{
			if (parmName == null || url == null)
			{
				return null;
			}
			string pname = parmName + "=";
			// The first occurrence of "name=" anywhere in the string is used.
			int start = url.IndexOf(pname);
			if (start < 0)
			{
				return null;
			}
			start += pname.Length;
			int end = url.IndexOf("&", start);
			if (end < 0)
			{				
				return url.Substring(start);
			}
			else
			{
				return url.Substring(start, end - start);
			}
		}

		/// <summary>
		/// The body's dir attribute as it reads, or "ltr" when the window, document or body is
		/// missing.
		/// </summary>
		protected internal string getBodyDirection()
		{
			string direction = "ltr";
			IHTMLWindow2 win = getWinRef();
            if (win != null && win.document != null && win.document.body != null)
            {
                direction = ((IHTMLElement2)win.document.body).dir;
            }
            return direction;
		}

		/// <summary>
		/// Selects len characters starting at character startIdx of an input or textarea. The range
		/// is collapsed and moved back to the very start, then its start and end are moved. For
		/// "abcdefg" with 2 and 3, "cde" is selected.
		/// </summary>
		protected internal void markText(int ctrlId, int startIdx, int len)
		{
			IHTMLElement ctrl = getCtrlById(ctrlId, 0);
			IHTMLInputElement inputCtrl = ctrl as IHTMLInputElement;
			IHTMLTextAreaElement areaCtrl;
			IHTMLTxtRange txtRange;
			if (inputCtrl == null)
			{
				areaCtrl = ctrl as IHTMLTextAreaElement;
				txtRange = areaCtrl.createTextRange();
			}
			else
			{
				txtRange = inputCtrl.createTextRange();
			}
			if (txtRange != null)
			{
				// The empty loop moves the collapsed range back until move reports no more steps,
				// which leaves it at position 0.
				txtRange.collapse(true);
				do 
				{
				} while (txtRange.move("character", -1) > 0);
				txtRange.moveStart("character" , startIdx);
				txtRange.moveEnd("character", len);
				txtRange.select();
			}
		}

		/// <summary>
		/// Replaces the current selection inside the control with str and selects the new text.
		/// With maxLength above -1, str is shortened so the value does not exceed maxLength. It
		/// returns false when there is no non-empty selection inside this control.
		/// </summary>
		protected internal bool markedTextSet(int ctrlId, string str, int maxLength)
		{
			IHTMLElement ctrl = getCtrlById(ctrlId, 0);
			IHTMLTxtRange curr = (IHTMLTxtRange)((IHTMLDocument2)ctrl.document).selection.createRange();
			bool ret = true;
            if (curr != null && curr.text != null && curr.text.Length > 0 && curr.parentElement() == ctrl)
            {
                if (curr.text.Length < str.Length && maxLength > -1)
                {
                    string ctrlValueStr;
                    IHTMLInputElement ctrlInput = ctrl as IHTMLInputElement;
                    if (ctrlInput != null)
                    {
                        ctrlValueStr = ctrlInput.value;
                    }
                    else
                    {
                        ctrlValueStr = ((IHTMLTextAreaElement)ctrl).value;
                    }
                    // Example: value "abcdef" (6), selection "cd" (2), str "WXYZ" (4), maxLength
                    // 7. Since 6 - 2 + 4 = 8 > 7, str is cut to 7 - 6 + 2 = 3 characters, "WXY",
                    // which gives "abWXYef".
                    if ((ctrlValueStr.Length - curr.text.Length + str.Length) > maxLength)
                    {
                        str = str.Substring(0, maxLength - ctrlValueStr.Length + curr.text.Length);
                    }
                }
                curr.text = str;
                curr.select();
            }
            else
            {
                ret = false;
            }
            return ret ;
		}

		/// <summary>
		/// Text of the current selection when it is non-empty and lies inside this control;
		/// otherwise null.
		/// </summary>
		protected internal string markedTextGet(int ctrlId)
		{
			IHTMLElement ctrl = getCtrlById(ctrlId, 0);
			IHTMLTxtRange curr = (IHTMLTxtRange)((IHTMLDocument2)ctrl.document).selection.createRange();
            string ret = null;
            if (curr != null && curr.text != null && curr.text.Length > 0 && curr.parentElement() == ctrl)
            {
                ret = curr.text;
            }
            return ret;
		}

		/// <summary>
		/// Caret position found by layout: the selection's bounding box moves left one character at
		/// a time until it lines up with the start of the control's whole text range. Each step
		/// adds one, starting from 1, so a caret at the start returns 1. An empty control, or a
		/// selection outside it, gives 0.
		/// </summary>
		protected internal int caretPosGet(int ctrlId)
		{
			IHTMLElement ctrl = getCtrlById(ctrlId, 0);
			IHTMLTxtRange selection = (IHTMLTxtRange)((IHTMLDocument2)ctrl.document).selection.createRange();
			int ret = 0;
			IHTMLTxtRange txtRange = createTextRange(ctrlId);
            if (txtRange != null && txtRange.text != null && txtRange.text.Length > 0 && selection != null && selection.parentElement() == ctrl)
			{
				IHTMLRect textRectWholeLineSel = ((IHTMLTextRangeMetrics2)txtRange).getBoundingClientRect();
				IHTMLRect textRectOneCharSel = ((IHTMLTextRangeMetrics2)selection).getBoundingClientRect();
				ret = 1;
				// A non-empty selection is shrunk from the end so that only one character is
				// measured while moving.
				while (textRectOneCharSel.top != textRectWholeLineSel.top || textRectOneCharSel.left != textRectWholeLineSel.left)
				{
					selection.moveStart("character", -1);
					if (selection.text.Length > 1)
					{
						selection.moveEnd("character", -1);
					}
					textRectOneCharSel = ((IHTMLTextRangeMetrics2)selection).getBoundingClientRect();
					ret++;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns document.cookie of the current window, or "" when it cannot be read. After an
		/// exception, the log records which parts were reachable. Window 0 then retries through the
		/// main window's mainWnd script property and adopts that window as current when its cookie
		/// can be read.
		/// </summary>
		protected internal string getCookies()
		{
			IHTMLWindow2 mainGi;
			IHTMLWindow2 curGi;
			string ret = "";
			mainGi = getWin(winNum);
			curGi = getWinRef();
			try
			{
                if (curGi != null && curGi.document != null && curGi.document.cookie != null)
				{
					ret = curGi.document.cookie;
				}
			}
			catch (Exception e)
			{
				clientManager.writeErrorToLog("in DOMWndData.getCookies: error executing command " + e.Message, e);
                try 
                {
                    if (curGi != null)
                    {
                        clientManager.writeErrorToLog("in DOMWndData.getCookies: window not null", null);
                        if (curGi.document != null)
                        {
                            clientManager.writeErrorToLog("in DOMWndData.getCookies: document not null", null);
                            if (curGi.document.cookie != null)
                            {
                                clientManager.writeErrorToLog("in DOMWndData.getCookies: cookie not null", null);
                            }
                        }
                    }
                }
                catch {}
				if (winNum == 0)
				{
					mainGi = (IHTMLWindow2)mainWnd.GetType().InvokeMember("mainWnd", BindingFlags.GetProperty, null, mainWnd, new object[0]);
                    if (mainGi != null && mainGi.document != null && mainGi.document.cookie != null)
					{
						ret = mainGi.document.cookie;
						curGi = currWin = mainGi;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Writes three cookies, name=encrypted value, for username, password and (only when
		/// non-empty) domain. The encryption is done by clientManager.encryptString. Failures are
		/// logged, and window 0 retries through the main window's mainWnd script property.
		/// </summary>
		protected internal void setCookies(string username, string password, string domain, string usernameCookie, string passwordCookie, string domainCookie)
		{
			IHTMLWindow2 mainGi;
			mainGi = getWin(winNum);
			try 
			{	
                if (currWin != null && currWin.document != null)
				{
					currWin.document.cookie = usernameCookie + "=" + clientManager.encryptString(username) + ";";
					currWin.document.cookie = passwordCookie + "=" + clientManager.encryptString(password) + ";";
                    if (domain != null && domain.Length > 0)
					{
						currWin.document.cookie = domainCookie + "=" + clientManager.encryptString(domain) + ";";
					}
				}
			}
			catch (Exception e)
			{
				clientManager.writeErrorToLog("in DOMWndData.setCookies: error executing command " + e.Message, e);
                try 
                {
                    if (currWin != null)
                    {
                        clientManager.writeErrorToLog("in DOMWndData.setCookies: window not null", null);
                        if (currWin.document != null)
                        {
                            clientManager.writeErrorToLog("in DOMWndData.setCookies: document not null", null);
                        }
                    }
                }
                catch {}
				if (winNum == 0)
				{
					mainGi = (IHTMLWindow2)mainWnd.GetType().InvokeMember("mainWnd", BindingFlags.GetProperty, null, mainWnd, new object[0]);
                    if (mainGi != null && mainGi.document != null)
					{
						mainGi.document.cookie = usernameCookie + "=" + clientManager.encryptString(username) + ";";
						mainGi.document.cookie = passwordCookie + "=" + clientManager.encryptString(password) + ";";
                        if (domain != null && domain.Length > 0)
						{
							mainGi.document.cookie = domainCookie + "=" + clientManager.encryptString(domain) + ";";
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads "Text" data from the clipboard object of window 0, or null when it holds none.
		/// </summary>
		protected internal string clipboardRead()
		{
			string val = null;
			object dataObj;
			IHTMLWindow3 currClient = (IHTMLWindow3)getWin(0);
			dataObj = currClient.clipboardData.getData("Text");
            if (dataObj != null)
			{
				val = (string)dataObj;
			}
            return val;
		}

		/// <summary>
		/// Writes val as "Text" to the clipboard of window 0 and returns setData's result.
		/// </summary>
		protected internal bool clipboardWrite(string val)
		{
			bool ret;
			object valObj = val;
			IHTMLWindow3 currClient = (IHTMLWindow3)getWin(0);
			ret = currClient.clipboardData.setData("Text", ref valObj);
			return ret;
		}

        protected internal void setCanCloseWin(bool val)
        {
            canCloseWin = val;
        }

        protected internal bool getCanCloseWin()
        {
            return canCloseWin;
        }

        protected internal bool getAbortFlag()
        {
            return abortFlag;
        }

        protected internal void setIsAborting(bool val)
        {
            isAborting = val;
        }

        protected internal bool getIsAborting()
        {
            return isAborting;
        }

        private void setStandAloneRef(IHTMLWindow2 winRef)
        {
            standAloneWin = winRef;
        }

        protected internal void setInOpenWinTimer(bool val)
        {
            inOpenWinTimer = val;
        }

        protected internal bool getInOpenWinTimer()
        {
            return inOpenWinTimer;
        }

        /// <summary>
        /// Pixel value of a CSS size: "2px" gives 2 and null gives -1. Non-numeric text such as
        /// "medium" throws FormatException from Int32.Parse, which the callers catch.
        /// </summary>
        private int SizeToNum(string Str)
        {
            String LeftPureStr;
            int LeftPureInt = -1;
            if (Str != null)
            {
                LeftPureStr = Str.Replace("px", "");
                LeftPureInt = Int32.Parse(LeftPureStr);
            }
            return LeftPureInt;
        }

        /// <summary>
        /// Routes the control's onkeyup events to clientManager and always returns 0.
        /// </summary>
        protected internal int changeKeyPressed(int ctrlId, string keyCode)
        {
            IHTMLElement2 ctrl = (IHTMLElement2)getCtrlById(ctrlId, 0);
            ctrl.attachEvent("onkeyup", clientManager);
            return 0;
        }

        /// <summary>
        /// A new text range starts at the beginning of the text, so moving it pos characters puts
        /// the caret at position pos. A negative pos does nothing.
        /// </summary>
        protected internal void caretPosSet(int ctrlId, int pos)
        {
            if (pos < 0)
                return;
            IHTMLTxtRange txtRange = createTextRange(ctrlId);
            txtRange.move("character", pos);
            txtRange.select();
        }

        /// <summary>
        /// Removes the clientManager handler for eventName from the control.
        /// </summary>
        protected internal void detachEvent(int ctrlId, string eventName)
        {
            IHTMLElement2 ctrl = (IHTMLElement2)getCtrlById(ctrlId, 0);
            ctrl.detachEvent(eventName, clientManager);
            return;
        }

        /// <summary>
        /// Releases the COM wrappers of every cached control and style, looping ReleaseComObject
        /// until the count reaches 0. Only single-element control slots are set to null. Any
        /// exception is logged and stops the remaining releases.
        /// </summary>
        public void tryToReleaseControls()
        {
            try
            {
                for (int i = 0; i < MagicCtrls.Length; i++)
                {
                    object ctrl = MagicCtrls[i];
                    IHTMLElement htmlCtrl = ctrl as IHTMLElement;
                    // Radio groups release each member of their list.
                    if (htmlCtrl == null && ctrl is ArrayList && ((ArrayList)ctrl).Count > 0)
                    {
                        // release Radio button objects
                        for (int k = 0; k < ((ArrayList)ctrl).Count; k++)
                        {
                            while (Marshal.ReleaseComObject(((ArrayList)ctrl)[k]) > 0) ;
                        }
                    }
                    else if (MagicCtrls[i] != null)
                    {
                        while (Marshal.ReleaseComObject(MagicCtrls[i]) > 0) ;
                        MagicCtrls[i] = null;
                    }
                    // release Styles objects
                    object currStyle = MagicStyles[i];
                    // Styles follow the same rule: each list member, or the single style.
                    if (currStyle != null && currStyle is ArrayList)
                    {
                        for (int k = 0; k < ((ArrayList)currStyle).Count; k++)
                        {
                            while (Marshal.ReleaseComObject(((ArrayList)currStyle)[k]) > 0) ;
                        }
                    }
                    else if (currStyle != null)
                    {
                        while (Marshal.ReleaseComObject(currStyle) > 0) ;
                    }
                }
            }
            catch (Exception e)
            {
                clientManager.writeQcToLog("In tryToReleaseControls " + e.Message);
            }
        }

        /// <summary>
        /// Releases the current window's wrapper down to one remaining reference; errors are
        /// ignored.
        /// </summary>
        public void tryToRelease()
        {
            try
            {
                while (Marshal.ReleaseComObject(currWin) > 1) ;
            }
            catch { }
        }

        /// <summary>
        /// Marks window newWndNum as the focused one in the event processor.
        /// </summary>
        protected internal virtual void setCurrWnd(int newWndNum)
        {
            clientManager.getEventProcessor().setCurrFocussedWnd(newWndNum);
        }

        /// <summary>
        /// Navigates window winNum to url without adding a history entry; a missing window is
        /// ignored.
        /// </summary>
        protected internal void replaceWinUrl(int winNum, string url)
        {
            IHTMLWindow2 win = getWin(winNum);
            if (win != null)
            {
                win.location.replace(url);
            }
        }

        /// <summary>
        /// Shows html in a new browser window, or in the frame named frame. The target is handed to
        /// the page through the tmpWinRef script property, and the page function
        /// openNewBrowserWindow is then called with the printable HTML. Failures are logged with
        /// the frame name.
        /// </summary>
        protected internal void openNewBrowserWindow(string html, string frame)
        {
            string wndFeatures = null;
            IHTMLWindow2 opener = null;
            bool frameExists = !frame.Equals("");

            if (frameExists)
            {
                opener = getFrameWnd(frame);
                // Because && binds tighter than ||, the frame is dropped when it is not found, or
                // when it is the main window and was named by one of the self, top or parent
                // aliases.
                if (opener == null || opener.Equals(mainWnd)
                    && (frame.Equals("self") 
                    || frame.Equals("top")
                    || frame.Equals("_self")
                    || frame.Equals("_top")
                    || frame.Equals("parent")
                    || frame.Equals("_parent")))
                {
                    frameExists = false;
                }
            }
            // isAstra() uses the full features, but only for a new window.
            if (clientManager.isAstra() && !frameExists)
                wndFeatures = ConstInterface.WND_FEATURES_FULL;
            else
                wndFeatures = ConstInterface.WND_FEATURES;
            if (!frameExists)
            {
                opener = currWin.open("", "", wndFeatures, false);
            }
            try
            {
                Type type = currWin.GetType();
                BindingFlags memberToGet = BindingFlags.SetProperty;
                object[] setVal = { opener };
                type.InvokeMember("tmpWinRef", memberToGet, null, currWin, setVal);
                execGenralJsCommand("openNewBrowserWindow(\"" + guiManager.makeHTMLBodyPrintable(html) + "\")", true);
            }
            catch (Exception e)
            {
                clientManager.writeErrorToLog("in DOMWndData.openNewBrowserWindow - action failed, for new window in frame <" + ((frameExists ? (frame + ">") : "no frame>")));
                clientManager.writeErrorToLog(e.ToString());
            }
        }

        /// <summary>
        /// Clears the running polling interval, if any, and marks it as stopped with -1.
        /// </summary>
        protected internal void clearOpenWinTimer()
        {
            if (getNewWinInterval() != -1)
            {
                getWinRef().clearInterval(getNewWinInterval());
                setNewWinInterval(-1);
            }
        }

        /// <summary>
        /// Makes the next getWinRef call outside the client thread probe the reference again.
        /// </summary>
        protected internal void resetVerify()
        {
            this.verified = false;
        }

        private void setVerify()
        {
            this.verified = true;
        }

        private bool isVerified()
        {
            return this.verified;
        }

        /// <summary>
        /// Allows abortClose to close this frame even on engines below major version 7.
        /// </summary>
        public void setMagicEventAbortWin()
        {
            this.MagicEventAbortWin = true;
        }

        public bool isMagicEventAbortWin()
        {
            return this.MagicEventAbortWin;            
        }

        /// <summary>
        /// True after abortClose released or deferred the release of this window.
        /// </summary>
        public bool isAlreadyRelease()
        {
            return this.AlreadyRelease;
        }

		/// <summary>
		/// Returns the highest window whose frames can be searched. For window 0, and for windows
		/// sharing the main window's top, this is the main top when it is readable, otherwise
		/// mainWnd. Other windows return their own top, and a window with no reference or top gives
		/// null.
		/// </summary>
		protected internal IHTMLWindow2 getSafeTop()
		{
			// Readability is probed once by reading the top document's title. The result is stored
			// in guiManager and shared by all instances.
			if (mainWnd != null && guiManager.getMainTopSafe() == SAFE_TOP_UNKNOWN)
			{
				try
				{
					string title = mainWnd.top.document.title;
					guiManager.setMainTopSafe(SAFE_TOP_YES);
				}
				catch
				{
					guiManager.setMainTopSafe(SAFE_TOP_NO);
				}
			}
			if (winNum == 0)
			{
				if (guiManager.getMainTopSafe() != SAFE_TOP_YES)
				{
					return mainWnd;
				}
				else
				{
					return mainWnd.top;
				}
			}
			else
			{
				IHTMLWindow2 win = getWinRef();
				if (win != null && win.top != null)
				{
					// Windows inside the main window's hierarchy use the same rule as window 0.
					if (win.top.Equals(mainWnd.top))
					{
						if (guiManager.getMainTopSafe() != SAFE_TOP_YES)
						{
							return mainWnd;
						}
						else
						{
							return mainWnd.top;
						}
					}
					else
					{
						return win.top;
					}
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Asks for proxy credentials in a modal dialog. On OK they are passed to the server
		/// object's proxy parameters; in either case the cancel state is recorded before the dialog
		/// is disposed.
		/// </summary>
		public void openProxyForm(string uri)
		{
			ProxyForm frm = new ProxyForm();
            frm.Text = "Connect to " + uri;
			frm.ShowDialog();
			if (!frm.isCanceled())
			{
				clientManager.getServer().setProxyParams(frm.getUsername(), frm.getPassword(), "", "");
                clientManager.getServer().setIsFormCanceled(false);
            }
            else
            {
                clientManager.getServer().setIsFormCanceled(true);
            }
			frm.Dispose();
		}


        /// <summary>
        /// Same dialog flow as openProxyForm, but OK stores the credentials as server parameters.
        /// </summary>
        public void openServerForm(string uri)
        {
            ProxyForm frm = new ProxyForm();
            frm.Text = "Connect to " + uri;
            frm.ShowDialog();
            if (!frm.isCanceled())
            {
                clientManager.getServer().setServerParams(frm.getUsername(), frm.getPassword(), "", "");
                clientManager.getServer().setIsFormCanceled(false);
                
            }
            else
            {
                clientManager.getServer().setIsFormCanceled(true);
            }
            frm.Dispose();
        }

		/// <summary>
		/// Text range of an input or textarea control; the control is expected to be one of the
		/// two.
		/// </summary>
		private IHTMLTxtRange createTextRange(int ctrlIdx)
		{
			IHTMLElement2 ctrl = (IHTMLElement2) getCtrlById(ctrlIdx, 0);
			IHTMLInputElement inputCtrl = ctrl as IHTMLInputElement;
			IHTMLTextAreaElement areaCtrl;
			IHTMLTxtRange txtRange;
			if (inputCtrl == null)
			{
				areaCtrl = ctrl as IHTMLTextAreaElement;
				txtRange = areaCtrl.createTextRange();
			}
			else
			{
				txtRange = inputCtrl.createTextRange();
			}
			return txtRange;
		}

        /// <summary>
        /// One queued click: control name, number and task id as strings. pushControlToClick
        /// compares all three to avoid adding consecutive duplicates.
        /// </summary>
        public class controlDetails
        {
            internal string name = "";
            internal string number = "";
            internal string tskId = "";

            public controlDetails(string name, string number, string tskId)
            {
                this.name = name;
                this.number = number;
                this.tskId = tskId;
            }
        }

        /// <summary>
        /// Styles of the four border divs drawn by selectRow around a highlighted row. A null side
        /// prevents drawing. lastTableRow is the row drawn last, compared when forceSameRow is set.
        /// </summary>
        private class TableDivs
        {
            internal IHTMLStyle left;
            internal IHTMLStyle top;
            internal IHTMLStyle right;
            internal IHTMLStyle bottom;
            internal IHTMLElement lastTableRow;
        }
	}
}
