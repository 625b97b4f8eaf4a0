/*
 * Builds a form from a stream of XML tags (its name, form properties and controls) and then drives
 * how the current record is shown, either as a single-record screen or as a table of rows once a
 * table size has been set. In table (line) mode, each visible row maps to the data view record at
 * the top record index plus the row number. Navigation moves the current record by row, page or to
 * either end, and recovers from out-of-view exceptions by restoring the old row and raising
 * internal events. Controls are chained into a doubly linked tabbing order that is spliced
 * together across subform forms and used for parking and tab moves. fillData must run before init,
 * because init builds the tabbing order from the filled control table.
 */
using System;
using System.Collections;

namespace browserClient
{
    class Form    
    {
        /// <summary>
        /// Table row of the current record within the visible page; int.MinValue until a row is
        /// first set.
        /// </summary>
        private int currTblRow = int.MinValue;
        /// <summary>
        /// Row that setCurrRow is moving to, stored before the data view move so that code running
        /// during the move can read it through getDestinationRow.
        /// </summary>
        private int destTblRow = int.MinValue;
        /// <summary>
        /// Number of visible table rows; int.MinValue means screen mode, and setTableSize accepts
        /// only the first value.
        /// </summary>
        private int tableSize = int.MinValue;
        /// <summary>
        /// Highest row that received a record during the last refreshTable pass; int.MinValue when
        /// none did.
        /// </summary>
        private int lastValidRow = int.MinValue;

        private string name = null;
        private PropTable propTab = null;
        private ControlTable ctrlTab = null;
        private Task task = null;
        private DataView dv = null;
        private FieldsTable fieldsTab = null;
        /// <summary>
        /// Re-entrancy guard so that a refreshDisplay reached from inside another refresh returns
        /// at once.
        /// </summary>
        private bool inRefreshDisp = false;
        /// <summary>
        /// True only while restoreOldCurrRow is calling setCurrRow, so code triggered by that move
        /// can tell a restore from a real navigation through inRestore.
        /// </summary>
        private bool inRestoreFlag = false;
        /// <summary>
        /// Head and tail of the doubly linked tabbing order; buildTabbingOrder creates it and
        /// combineTabbingOrder splices subform chains into it.
        /// </summary>
        private Control ctrlOrderHead = null;
        private Control ctrlOrderTail = null;
        /// <summary>
        /// False until the first refreshTable; that first pass places the current record in the
        /// page, and later passes keep the existing row and top index.
        /// </summary>
        private bool tableRefreshed = false;
        /// <summary>
        /// displayRow does nothing until this is set, either by refreshDisplay('C') or by
        /// setFormRefreshed.
        /// </summary>
        private bool formRefreshedFlag = false;
        /// <summary>
        /// One representative repeatable control per distinct parent table; built lazily and used
        /// to show, hide or select a whole table row.
        /// </summary>
        private ArrayList ctrlsOfDiffTabs = null;
        /// <summary>
        /// Cleared before a page move and set through setSuffixDone, so the recovery path in
        /// moveInView can tell whether record suffix processing ran.
        /// </summary>
        private bool suffixDone = false;
        
        /// <summary>
        /// Starts as '\0'; combineTabbingOrder sets it to 'Y' or 'N', and 'N' makes
        /// buildTabbingOrder and combineTabbingOrder skip all work.
        /// </summary>
        private char rcmpTabOrder;

        /// <summary>
        /// When non-null, isSubForm reports true; this is separate from the task's own isSubForm
        /// used in the tabbing code.
        /// </summary>
        private Control subFormCtrl;

        /// <summary>
        /// The four managers are fetched once from the client manager in the constructor and shared
        /// by every method.
        /// </summary>
        private readonly ClientManager clientManager;
        private readonly EventsManager eventsManager;
        private readonly GUIManager guiManager;
        private readonly XMLparser xmlParser;

        /// <summary>
        /// Only wires the managers and creates empty property and control tables; fillData fills
        /// them later.
        /// </summary>
        protected internal Form(ClientManager clientManager_)
        {
            clientManager = clientManager_;
            eventsManager = clientManager.getEventsManager();
            guiManager = clientManager.getGUIManager();
            xmlParser = clientManager.getXMLParser();

            propTab = new PropTable(clientManager);
            ctrlTab = new ControlTable(clientManager);
        }

        /// <summary>
        /// Keeps the first non-null task it is given, takes the data view and fields table on the
        /// first call, then consumes tags until initInnerObjects asks to stop.
        /// </summary>
        protected internal virtual void fillData(Task taskRef)
        { 
            if (task == null && taskRef != null) task = taskRef;
            if (dv == null)
            {
                dv = task.getDataView();
                fieldsTab = dv.getFieldsTab();     
            }

            while (initInnerObjects(xmlParser.getNextTag()));
        }
        
        /// <summary>
        /// Returns true to keep the fillData loop reading. It returns false on null (no more tags),
        /// after handling the closing form tag, or on any tag it does not recognize, which it
        /// leaves unread for the caller.
        /// </summary>
        private bool initInnerObjects(string foundTagName)
        {
            if (foundTagName == null) return false;

            if (foundTagName.Equals(ConstInterface.MG_TAG_FORM))
                fillName();
            else if (foundTagName.Equals(ConstInterface.MG_TAG_PROP))
                propTab.fillData(this, 'F', task);
            else if (foundTagName.Equals(ConstInterface.MG_TAG_CONTROL))
                ctrlTab.fillData(task);
            else if (foundTagName.Equals("/" + ConstInterface.MG_TAG_FORM))
            {
                // The parser moves past the closing tag before the column join, and the join
                // happens here because only now has every control been read.
                xmlParser.setCurrIndex2EndOfTag();
                for (int i = 0; i < ctrlTab.getSize(); i++)             // join each column to the table that its property 208 names
                {
                    // The property's container-table value is resolved through this form's own
                    // getCtrl overloads, so the table control must be part of this form.
                    Property prop = ctrlTab.getCtrl(i).getProp(208);
                    if (prop != null && prop.getContainerTable() != null)
                        ctrlTab.getCtrl(i).setParentMagicTable(getCtrl(prop.getContainerTable()));
                }
                return false;
            }
            else return false;

            // Reached only after a form, property or control tag was handled, so the loop goes on.
            return true;
        }

        /// <summary>
        /// Parses the attributes of the opening form tag, as in the example below, and keeps only
        /// the name.
        /// </summary>
        private void fillName()
        {
            // <form a_id="2550" a_n="ACCOUNTS">
            ArrayList subData;
            // The search for the end of the opening tag starts at the parser's current position,
            // so the parser must be sitting on the form tag.
            int endOfTagIdx = xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, xmlParser.getCurrIndex());

            if (endOfTagIdx != -1 && endOfTagIdx < xmlParser.getXMLdata().Length)
            {
                string formTag = xmlParser.getXMLsubstring(endOfTagIdx);

                // Advances past the tag name itself, so the next substring holds only the
                // attribute part of the tag.
                xmlParser.add2CurrIndex(formTag.IndexOf(ConstInterface.MG_TAG_FORM) + 
                                        ConstInterface.MG_TAG_FORM.Length);

                // Tokens come back as alternating id and value entries, so the loop below consumes
                // two per pass.
                subData = XMLparser.getTokens(xmlParser.getXMLsubstring(endOfTagIdx), ConstInterface.XML_ATTR_DELIM);

                for (int i = 0; i < subData.Count; )
                {
                    string attr_id = (string)subData[i++]; // attr id
                    string atr_val = (string)subData[i++]; // atr val

                    // Only the name attribute is used; any other attribute is logged and the parse
                    // carries on.
                    if (attr_id.Equals(ConstInterface.MG_ATTR_NAME))
                        name = xmlParser.ChangeSpecial(atr_val);
                    else
                        clientManager.writeErrorToLog("There is no such attr. to<form> tag, " +
                                "insert case to Form.FillName for " + attr_id);
                }
                // Leaves the parser one position past where TAG_CLOSE was found, ready for the
                // next tag.
                xmlParser.setCurrIndex(++endOfTagIdx);
            }
            else clientManager.writeErrorToLog("in Form.FillName() out of bounds");
        }

        /// <summary>
        /// Treats 'F' or 'T' as a request to rebuild the table and show the current row, and 'F' or
        /// 'C' as a request to refresh controls and form properties. It does nothing while the task
        /// aborts or while a record that is not new is being computed.
        /// </summary>
        protected internal virtual void refreshDisplay(char refreshType)
        {
            if (task.isAborting()) return;

            int parentThreadId; // parent thread id for all refresh operations           
            Record currRec = dv.getCurrRec();            

            if (currRec.inCompute() && !currRec.isNewRec())
                return;
            // The lock makes the test-and-set of the guard atomic; the reset in finally happens
            // outside the lock.
            lock (this)
            {
                if (inRefreshDisp)
                    return;
                inRefreshDisp = true;
            }

            // All GUI work is bracketed by beforeGUICommands and afterGUICommands, and the finally
            // block closes the bracket and clears the guard even when a refresh throws.
            parentThreadId = guiManager.beforeGUICommands(task);

            try
            {
                if (refreshType == 'F' || refreshType == 'T')
                {
                    // Table refresh applies only in line mode; in screen mode 'T' ends up doing
                    // nothing.
                    if (isLineMode())
                    {
                        refreshTable();												// Refresh table
                        // A row index that is int.MinValue or otherwise negative means no current
                        // row, so no row is shown.
                        if (getCurrRow() >= 0)                            
                            displayRow(true);                        
                    }
                }

                if (refreshType == 'F' || refreshType == 'C')
                {
                    refreshControls(false);										// Refresh controls
                    refreshProps();
                }
            }
            finally
            {
                inRefreshDisp = false;
                guiManager.afterGUICommands(parentThreadId);
            }

            // Runs only when the refresh completed without throwing, and only after a controls
            // refresh, so the flag that enables displayRow follows at least one completed control
            // pass.
            if (refreshType == 'C')
            {
                if (!isLineMode() || tableRefreshed)										// When  table line mode  and table was refreshed
                    formRefreshedFlag = true;													// this will refresh the repeatable ctrls (col)
            }
        }

        /// <summary>
        /// Re-displays the form-level properties; the two flags are passed unchanged to the
        /// property table.
        /// </summary>
        private void refreshProps()
        {
            propTab.refreshDisplay(false, false);
        }

        /// <summary>
        /// Walks every loaded row, making each one current and showing or hiding it. When showing,
        /// for rows other than the saved current one, it re-displays property 61 of the columns
        /// under the given table whose stored per-row value converts to false. The saved row is
        /// restored afterwards, and the controls are refreshed.
        /// </summary>
        protected internal virtual void changeTableVisibility(bool visible, Control tableControl)
        {
            Control ctrl;
            Property prop;
            bool val;
            int currRow = getCurrRow();

            try
            {
                // When lastValidRow is int.MinValue (no rows loaded), the loop does not run.
                for (int i = 0; i <= lastValidRow; i++)
                {
                    setCurrRow(i, false, true);
                    displayRow(visible);

                    // Visibility and the current-row test sit in the loop condition, so the column
                    // pass is skipped entirely when hiding or on the saved current row.
                    for (int j = 0; j < ctrlTab.getSize() && visible && i != currRow; j++)
                    {
                        ctrl = ctrlTab.getCtrl(j);
                        if (ctrl.getParentTable() == tableControl)
                        {
                            prop = ctrl.getProp(61);
                            if (prop != null)
                            {
                                // getPrevValue is keyed by table row, which is why each row is
                                // made current before it is read.
                                string strProp = prop.getPrevValue(i);
                                if (strProp != null)
                                {
                                    val = DisplayConvertor.toBoolean(strProp);
                                    if (val == false)
                                    {
                                        prop.refreshDisplay(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (RecordOutOfDataViewException) { }
            restoreOldCurrRow(currRow);
            refreshDisplay('C');
        }

        /// <summary>
        /// Chooses the top record and the current row, then redraws every table row by making it
        /// current in turn, and finally returns to the chosen row. The local currTblRow shadows the
        /// field, which setCurrRow keeps overwriting during the loop.
        /// </summary>
        private void refreshTable()
        {
            clientManager.writeDevToLog("Start form.refreshTable()");
            int currTblRow = getCurrRow();
            int currTblRecIdx = dv.getCurrRecIdx();

            // On the first pass the current record is placed in the page. Example: table size 10
            // and record index 14 gives 15 > 10, so top = 14 - 5 + 1 = 10 and row = 4. Record
            // index 3 gives top 0 and row 3.
            if (!tableRefreshed && currTblRecIdx >= 0)
            {
                currTblRow = dv.getCurrRecIdx();
                if (currTblRow + 1 > getTableSize())
                    dv.setTopRecIdx(currTblRow - getTableSize() / 2 + 1);
                else
                    dv.setTopRecIdx(0);
                currTblRow -= dv.getTopRecIdx();
            }
            else
            {
                // On later passes the row stays where it was: an unset row becomes 0, and an unset
                // top index takes the current record index.
                if (currTblRow == int.MinValue)
                    currTblRow = 0;
                if (dv.getTopRecIdx() == int.MinValue)
                    dv.setTopRecIdx(currTblRecIdx);
            }

            // getTopRecIdx may become -1
            tableRefreshed = true;
            // lastValidRow advances for each row that holds a record; a row that throws
            // RecordOutOfDataViewException is hidden instead.
            lastValidRow = int.MinValue;
            for (int i = 0; i < tableSize; i++)
            {
                try
                {
                    setCurrRow(i, false, true);
                    displayRow(true);
                    lastValidRow = i;
                }
                catch (RecordOutOfDataViewException)
                {
                    displayRow(false);
                }

                // A non-current row that just loaded a record redraws only its repeatable
                // controls, so the columns show that row's values.
                if (i != currTblRow && i == lastValidRow)
                    refreshControls(true);
            }

            // If the saved row lies beyond the loaded rows, the field is first set to that row and
            // the row is hidden, then the current row falls back to the last loaded row.
            if (currTblRow <= lastValidRow)
                restoreOldCurrRow(currTblRow);
            else
            {
                this.currTblRow = currTblRow;
                displayRow(false);
                restoreOldCurrRow(lastValidRow);
            }

            clientManager.writeDevToLog("End form.refreshTable()");
        }

        /// <summary>
        /// Does nothing when the data view has no current record. Subform controls (type 'A') are
        /// refreshed first, then the other controls; with repeatableOnly, only repeatable
        /// non-subform controls are refreshed. A full refresh also asks the GUI to select the
        /// current row of every table whose properties 216 and 61 are both true.
        /// </summary>
        private void refreshControls(bool repeatableOnly)
        {
            if (dv.getCurrRecIdx() == int.MinValue) return;

            int i;
            Control ctrl;
            for (i = 0; i < ctrlTab.getSize(); i++)                 // refresh subforms
            {
                ctrl = ctrlTab.getCtrl(i);
                if (ctrl.getType() == 'A')
                    ctrl.refreshDisplay();
            }

            for (i = 0; i < ctrlTab.getSize(); i++)
            {
                ctrl = ctrlTab.getCtrl(i);
                if (ctrl.getType() != 'A')
                    if (ctrl.isRepeatable() || !repeatableOnly)
                        ctrl.refreshDisplay();
            }

            if (!repeatableOnly)																// refresh the repeatable ctrls (col) using ctrlsOfDiffTabs
            {
                if (ctrlsOfDiffTabs == null)
                    createCtrlsOfDiffTabsVec();

                for (i = 0; i < ctrlsOfDiffTabs.Count; i++)
                {
                    ctrl = (Control)ctrlsOfDiffTabs[i];
                    Control parentTable = ctrl.getParentTable();
                    // The parent table is never null here, because createCtrlsOfDiffTabsVec only
                    // keeps controls that have one.
                    if (parentTable.checkProp(216, true) &&
                        parentTable.checkProp(61, true))
                    {
                        guiManager.selectRow(ctrl);
                    }
                }
            }
        }

        /// <summary>
        /// The lookup is delegated to the control table.
        /// </summary>
        protected internal virtual Control getControlFromTable(Control table)
        {
            return (ctrlTab.getControlFromTable(table));
        }

        /// <summary>
        /// Applies setStyle(true, true) to every control of this form.
        /// </summary>
        protected internal virtual void setStyle2D()
        {
            for (int i = 0; i < ctrlTab.getSize(); i++)
            {
                Control ctrl = ctrlTab.getCtrl(i);
                ctrl.setStyle(true, true);
            }
        }
               
        /// <summary>
        /// Shows or hides a row through one representative control per table, and has no effect
        /// before the form is marked refreshed.
        /// </summary>
        private void displayRow(bool val)
        {
            if (ctrlsOfDiffTabs == null) 
                createCtrlsOfDiffTabsVec();

            if (formRefreshed())
            {
                for (int i = 0; i < ctrlsOfDiffTabs.Count; i++)
                {
                    Control ctrl = (Control)ctrlsOfDiffTabs[i];
                    guiManager.displayRow(ctrl, val);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch, keeping the first repeatable control in control-table
        /// order for each distinct parent table. Example: columns A and B in table T1 and column C
        /// in T2 give [A, C]. Repeatable controls with no parent table are skipped.
        /// </summary>
        protected internal virtual void createCtrlsOfDiffTabsVec()
        {
            ctrlsOfDiffTabs = new ArrayList();

            Control ctrl, parentTable;
            ArrayList parentTableVec = new ArrayList();

            for (int i = 0; i < ctrlTab.getSize(); i++)
            {
                ctrl = ctrlTab.getCtrl(i);
                if (ctrl.isRepeatable())
                {
                    parentTable = ctrl.getParentTable();
                    if (parentTable != null && !parentTableVec.Contains(parentTable))
                    {
                        parentTableVec.Add(parentTable);
                        ctrlsOfDiffTabs.Add(ctrl);
                    }
                }
            }
        }

        // Form API
        protected internal virtual Control getCtrl(int ctrlIdx)
        {
            // Index lookup into the control table; it overloads the name lookup further down.
            return (ctrlTab.getCtrl(ctrlIdx));
        }

        /// <summary>
        /// The first call switches the form from screen mode to line mode; any later call is logged
        /// and ignored.
        /// </summary>
        protected internal virtual void setTableSize(int size)
        {
            if (tableSize != int.MinValue)
            {
                clientManager.writeErrorToLog("in Form.setTableSize() an attempt to redefine the size of the table: " + size);
                return;
            }
            tableSize = size;
        }

        protected internal virtual int getTableSize() { return (tableSize); }

       
        /// <summary>
        /// Makes the record at top index + rowNum current. Example: top 20 and row 3 select record
        /// 23. Screen mode, a row at or past the table size, or a missing data view throws
        /// ApplicationException; a negative rowNum is not checked here.
        /// </summary>
        protected internal virtual void setCurrRow(int rowNum, bool doSuffix, bool ignoreCurrRec)
        {
            if (isScreenMode() || rowNum >= tableSize || dv == null)
                throw new ApplicationException("in Form.setCurrRow() no table or illegal row number: " + rowNum);

            int topRecIdx = dv.getTopRecIdx();

            // A negative top index, including the int.MinValue "unset" value, is reset to 0 before
            // the record index is computed.
            if (topRecIdx < 0)
            {
                topRecIdx = 0;
                dv.setTopRecIdx(topRecIdx);
            }

            try
            {
                destTblRow = rowNum;
                dv.setCurrRecByIdx(topRecIdx + rowNum, doSuffix, ignoreCurrRec, true /*executeTriggers*/);
            }
            finally
            {
                // The row fields are updated in finally, so they follow rowNum even when the data
                // view move throws.
                currTblRow = rowNum;
                destTblRow = rowNum;
            }
        }

        /// <summary>
        /// In screen mode this stays at int.MinValue, because only setCurrRow and refreshTable
        /// assign it.
        /// </summary>
        protected internal virtual int getCurrRow() { return currTblRow; }

        /// <summary>
        /// Public entry point that also re-parks the cursor on the last control after the move.
        /// </summary>
        protected internal virtual void moveInView(char unit, char direction)
        {
            // must be here (and not in GUIManager) because this is GUI independent
            moveInView(unit, direction, true);
        }

        /// <summary>
        /// Unit 'T' jumps to the first ('B') or last record, 'P' pages in line mode, and any other
        /// unit moves one record. Directions 'P' and 'B' move backwards. A stop or an out-of-view
        /// failure restores the top index and row where needed, raises internal events or beeps,
        /// and can return without re-parking.
        /// </summary>
        private void moveInView(char unit, char direction, bool returnToControl)
        {
            int move, oldCurrTblRow = currTblRow;
            int currTblRecId = int.MinValue, tmpCurrTblRecId;

            char currMode = ' ';

            // setMoveByTab returns the previous flag, and the finally block puts it back on every
            // exit path, including the early returns.
            bool savedMoveByTab = clientManager.setMoveByTab(false);
            try
            {                                            				// view was moved in <field> code of OnLeave
                Record oldRec = dv.getCurrRec();

                if (unit == 'T')                                		// top/bottom => view was moved to top or to bottom by user.
                {
                    try
                    {
                        if (direction == 'B')
                        {
                            // int.MinValue asks the data view for the first record; in line mode
                            // the view then starts at row 0.
                            dv.setCurrRecByIdx(int.MinValue, true, false, true);
                            if (isLineMode())
                            {
                                dv.setTopRecIdx(0);
                                setCurrRow(0, false, false);
                            }
                        }
                        else
                        {
                            dv.setCurrRecByIdx(int.MaxValue, true, false, true);
                            if (isLineMode())
                            {
                                // Example: last record index 25 and table size 10 give top 16 and
                                // row 9. Last index 4 gives top -5, so the top becomes 0 and the
                                // row becomes 4.
                                dv.setTopRecIdx(dv.getCurrRecIdx() - tableSize + 1);
                                if (dv.getTopRecIdx() >= 0)
                                    setCurrRow(tableSize - 1, false, false);
                                else
                                {
                                    dv.setTopRecIdx(0);
                                    setCurrRow(dv.getCurrRecIdx(), false, false);
                                }
                            }
                        }

                        refreshDisplay('F');
                    }
                    catch (RecordOutOfDataViewException) { guiManager.beep(); }
                    afterMoveInView(returnToControl);
                    return;
                }

                // Page sizes: 'B' moves by the current row (to the page top), 'E' moves by the
                // distance to the last loaded row, and other directions move by a whole page.
                // Example: row 3 with 'B' gives -3, and with lastValidRow 9, 'E' gives +6.
                if (unit == 'P' && isLineMode())
                { // roll page
                    switch (direction)
                    {
                        case 'B':
                            {
                                move = currTblRow;
                                break;
                            }
                        case 'E':
                            {
                                move = lastValidRow - currTblRow;
                                break;
                            }
                        default:
                            move = tableSize;
                            break;
                    }
                }
                else
                    move = 1;

                // The sign is applied after the size is chosen, so every backward move becomes
                // negative.
                move = direction == 'P' || direction == 'B' ? -move : move; // move back if required

                if (isLineMode())
                { // table
                    // This branch scrolls the view: a page next or previous, or a row move off the
                    // bottom or top edge of the page.
                    if ((unit == 'P' && (direction == 'N' || direction == 'P')) || (unit == 'R' && ((direction == 'N' && getCurrRow() == (tableSize - 1)) || (direction == 'P' && getCurrRow() == 0))))
                    {
                        // Already on the first record with the data view holding the first record,
                        // so there is nothing above to scroll to.
                        if (direction == 'P' && (unit == 'R' || unit == 'P') && getCurrRow() == 0
                            && dv.getCurrRecIdx() == 0 && dv.includesFirst())
                            return;

                        // The mirror case at the last record, for a page forward.
                        if (direction == 'N' && unit == 'P'
                            && getCurrRow() == getLastValidRow()
                            && dv.getCurrRecIdx() == (dv.getSize() - 1)
                            && dv.includesLast())
                            return;

                        // The record id is kept so that a later check can tell whether the move
                        // really left this record.
                        currTblRecId = dv.getCurrRec().getId();
                        // The top moves before the current record and is marked modified; the
                        // failure paths call restoreTopRecIdx to undo it.
                        dv.setTopRecIdx(dv.getTopRecIdx() + move);
                        dv.setTopRecIdxModified(true);
                        try
                        {
                            suffixDone = false;
                            dv.setCurrRecByIdx(dv.getCurrRecIdx() + move, true, false, true);
                            dv.setTopRecIdxModified(false);
                            refreshDisplay('F');
                        }
                        catch (RecordOutOfDataViewException) 
                        {
                            dv.setTopRecIdxModified(false);

                            // A stop raised during the move undoes the scroll and returns without
                            // re-parking.
                            if (eventsManager.stopExecution())
                            {
                                dv.restoreTopRecIdx();
                                restoreOldCurrRow(oldCurrTblRow);
                                return;
                            }

                            // Scrolled above the first record: the view starts at 0 and row 0
                            // becomes current with suffix processing.
                            if (dv.getTopRecIdx() < 0)
                            {
                                dv.setTopRecIdx(0);
                                try
                                {
                                    setCurrRow(0, true, false);
                                }
                                catch (SystemException)
                                {
                                    if (eventsManager.stopExecution())
                                    {
                                        dv.restoreTopRecIdx();
                                        restoreOldCurrRow(oldCurrTblRow);
                                        return;
                                    }
                                }

                                refreshDisplay('F');
                            }
                            else if (unit != 'R' && dv.recExists(dv.getTopRecIdx()))
                            {
                                tmpCurrTblRecId = dv.getCurrRec().getId();
                                if (tmpCurrTblRecId == currTblRecId  && !(suffixDone))
                                {
                                    eventsManager.handleInternalEvent(task, 1004);
                                    if (eventsManager.stopExecution())
                                    {
                                        dv.restoreTopRecIdx();
                                        restoreOldCurrRow(oldCurrTblRow);
                                        return;
                                    }
                                    try
                                    {
                                        refreshDisplay('F');
                                        setCurrRow(lastValidRow, false, true);
                                    }
                                    catch (SystemException) { }
                                }
                            }
                            else
                            {
                                // Otherwise the scroll is undone; a row move forward past the end
                                // raises internal event 37.
                                dv.restoreTopRecIdx();
                                restoreOldCurrRow(oldCurrTblRow);
                                if (unit == 'R' && direction == 'N')
                                    eventsManager.handleInternalEvent(task, 37);
                                return;
                            }
                          // Recovery paths that did not return end with a beep and then fall
                          // through to re-parking.
                          guiManager.beep(); }
                        afterMoveInView(returnToControl);
                        return;
                    }

                    // Move within the visible page: the target row is the old row plus move, with
                    // suffix processing.
                    try
                    {
                        currMode = task.getMode();

                        currTblRecId = dv.getCurrRec().getId();

                        setCurrRow(oldCurrTblRow + move, true, false);
                        // If the old record id has vanished from the data view, the row is reset
                        // to the old row, except on a backward move in mode 'C'. It is also
                        // skipped, with only a log entry, when move is -1 and no record sits at
                        // the old row.
                        if (!dv.recExistsById(currTblRecId))
                        {
                            if (!(move <= 0 && currMode == 'C'))
                            {
                                if (!(move != -1 || dv.recExists(dv.getTopRecIdx() + oldCurrTblRow)))
                                    clientManager.logit("skipped setcurrRow for row " + oldCurrTblRow);
                                else
                                    setCurrRow(oldCurrTblRow, false, false);
                            }
                            refreshDisplay('F');
                        }
                        else if (eventsManager.stopExecution())
                       		refreshDisplay('C');
                    }
                    catch (RecordOutOfDataViewException)
                    {
                        // The target row had no record. If the old record survives, its row is
                        // restored, and in mode 'C' the task property 197 and the old record's
                        // mode are reset so the record is treated as new again.
                        if (dv.recExistsById(currTblRecId))
                        {
                            restoreOldCurrRow(oldCurrTblRow);
                            if (currMode == 'C')
                            {
                                task.setProp(197, 'C');
                                oldRec.clearMode();
                                oldRec.setMode('i');
                                oldRec.setNewRec();
                            }
                            refreshDisplay('C');
                            guiManager.setSelect(task.getLastParkedCtrl());
                        }
                        else
                        {
                            // The old record is gone: in mode 'C', the row above is used when
                            // there is one.
                            if (currMode == 'C' && oldCurrTblRow > 0)
                                restoreOldCurrRow(oldCurrTblRow - 1);

                            refreshDisplay('F');
                        }

                        // A forward move off the end raises internal event 37 unless stopped;
                        // otherwise it beeps. Either way the cursor goes back to the last parked
                        // control without afterMoveInView.
                        if (move > 0 && !eventsManager.stopExecution())
                            eventsManager.handleInternalEvent(task, 37);
                        else
                            guiManager.beep();

                        guiManager.setSelect(task.getLastParkedCtrl());
                        return;
                    }
                }
                else
                {
                    try
                    {
                        // Screen mode moves the current record index by move, which is ±1 here
                        // because paging applies only in line mode.
                        dv.setCurrRecByIdx(dv.getCurrRecIdx() + move, /*setInMemory*/true, /*ignoreCurrRec*/false, /*executeTriggers*/true);
                        refreshDisplay('F');
                    }
                    catch (RecordOutOfDataViewException) 
                    {
                        // Running off the end forward raises internal event 37, and running off
                        // the start only beeps.
                        if (move > 0) 
                            eventsManager.handleInternalEvent(task, 37);                        
                        else
							guiManager.beep();
                        return;
                    }
                    catch (SystemException)
                    {
                        guiManager.beep();
                        return;
                    }
                }

                afterMoveInView(returnToControl);
            }
            finally
            {
                clientManager.setMoveByTab(savedMoveByTab);
            }
        }

        /// <summary>
        /// Raises internal event 1003. When returnToControl is set, it re-invokes the last parked
        /// control, tries the next control in the row if that fails, and throws
        /// ApplicationException with the cannot-park message if both fail.
        /// </summary>
        private void afterMoveInView(bool returnToControl)
        {
            Control lastParkedCtrl;
            bool invokedOk = false;

            eventsManager.handleInternalEvent(task, 1003);

            if (returnToControl)
            {
                lastParkedCtrl = task.getLastParkedCtrl();
                if (lastParkedCtrl != null)
                {
                    invokedOk = lastParkedCtrl.invoke();											// field refresh after OnEnter/OnLeave
                    if (!invokedOk)
                    {
                        invokedOk = moveInRow('N');
                        if (!invokedOk)
                        {
                            throw new ApplicationException(clientManager.getMessageString(MsgInterface.RT_STR_CRSR_CANT_PARK));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the GUI cannot move inside the parked control's field, non-reversible event 14 is
        /// raised on the first task of that control's task data.
        /// </summary>
        protected internal virtual void moveInField(char direction)
        {
            Control ctrl = task.getLastParkedCtrl();
            if (ctrl != null)
            {
                bool wasMoved = guiManager.moveInField(ctrl, direction);
                if (!wasMoved)
                    eventsManager.handleNonReversibleEvent(ctrl.getTask().getMGData().getFirstTask(), 14);
            }
        }
        
        /// <summary>
        /// Raises internal event 1006 on the parked control first and returns false if that stops
        /// execution. It then tries controls along the tabbing chain in the given direction until
        /// one accepts invoke. If none accepts, it re-invokes the originally parked control.
        /// Returns whether a control accepted.
        /// </summary>
        protected internal virtual bool moveInRow(char direction)
        {
            Control ctrl;
            Control lastCtrl = null, origCtrl = null;

            bool invokedOk = false;
            origCtrl = task.getLastParkedCtrl();

            if (origCtrl != null)
            {
                eventsManager.handleInternalEvent(origCtrl, 1006);
                if (eventsManager.stopExecution()) return invokedOk;
            }

            switch (direction)
            {
                case 'B': 							// B - index_back	
                    ctrl = ctrlOrderHead;
                    // Starts at the chain head and tries each control forward with the current
                    // move-by-tab flag.
                    invokedOk = moveToFirstParkableCtrl(ctrl, clientManager.getMoveByTab());
                    break;

                case 'E':			       					// E - index_back	
                    // Starts at the chain tail and tries each control backward.
                    ctrl = ctrlOrderTail;
                    while (ctrl != null)
                    {
                        invokedOk = ctrl.invoke(clientManager.getMoveByTab());
                        if (invokedOk) break;
                        ctrl = ctrl.getPrevCtrl();
                    }
                    break;

                case 'P':       						// P - ctrlId_prev
                    // Starts at the control before the parked one, so the parked control itself is
                    // not retried by the loop.
                    ctrl = origCtrl;
                    if (ctrl != null)
                        ctrl = ctrl.getPrevCtrl();

                    while (ctrl != null)
                    {
                        invokedOk = ctrl.invoke(clientManager.getMoveByTab());
                        if (invokedOk) break;
                        ctrl = ctrl.getPrevCtrl();
                    }
                    break;

                case 'N': 	// N - ctrlId_next
                    ctrl = origCtrl;
                    if (ctrl != null)
                    {
                        // Task property 226 chooses whether running off the end wraps to the first
                        // control in the chain or moves to the next record.
                        bool skipSpinningLogic = task.checkProp(226, true);
                        ctrl = ctrl.getNextCtrl();

                        // The loop ends once it comes back round to the parked control.
                        while (ctrl != origCtrl)
                        {
                            if (ctrl == null)
                            {
                                if (skipSpinningLogic) // is the current viewmode is circular
                                {
                                    // Wrapping walks prev links from the parked control to the
                                    // start of the whole chain, which may lie in another form, and
                                    // marks that control's task as record spinning.
                                    ctrl = origCtrl;

                                    // Getting the first control in the form 
                                    while ((lastCtrl = ctrl.getPrevCtrl()) != null)
                                        ctrl = lastCtrl;

                                    ctrl.getTask().setRecordSpinning(true);
                                }
                                else
                                {
                                    // Without wrapping: raise internal event 1006 on the task,
                                    // move one row forward without re-parking, then park on the
                                    // first control of the row through a recursive moveInRow('B').
                                    eventsManager.handleInternalEvent(task, 1006);
                                    if (eventsManager.stopExecution())
                                        break;

                                    moveInView('R', 'N', false);
                                    if (eventsManager.stopExecution())
                                        return invokedOk;

                                    invokedOk = moveInRow('B');

                                    // After a successful, unstopped row change the loop is left
                                    // for the final fallback; a stop returns at once.
                                    if (!eventsManager.stopExecution())
                                        break;
                                    else
                                        return invokedOk;
                                }
                            }

                            invokedOk = ctrl.invoke(clientManager.getMoveByTab());
                            if (invokedOk) break;

                            if (ctrl != origCtrl)
                                ctrl = ctrl.getNextCtrl();
                        }
                    }
                    break;

                default:
                    // An unknown direction is logged and returns false without moving.
                    clientManager.writeErrorToLog("in Form.moveInRow() illigal move direction: " + direction);
                    return invokedOk;
            }

            // Fallback: the original control is invoked again, using its parameterless invoke.
            if (!invokedOk && origCtrl != null)
                invokedOk = origCtrl.invoke();

            return invokedOk;
        }

        /// <summary>
        /// Copies a value from the data view's getDitto into the current field: element 1 is the
        /// value and element 0 compared with "1" is the second argument. It does nothing when there
        /// is no current field or no value.
        /// </summary>
        protected internal virtual void ditto()
        {
            string[] value;
            Field currField = task.getCurrField();
            if (currField == null) return;

            value = dv.getDitto(currField);
            if (value != null)
            {
                currField.setValueAndStartRcmp(value[1], 
					value[0].Equals("1"), 
					true, true);

                currField.updateDisplay();
            }
        }

        /// <summary>
        /// Returns to a row without suffix processing and ignoring the current record. An
        /// out-of-view failure is swallowed; other exceptions propagate, and the flag is still
        /// cleared.
        /// </summary>
        protected internal virtual void restoreOldCurrRow(int oldCurrRow)
        {
            try
            {
                inRestoreFlag = true;
                setCurrRow(oldCurrRow, false, true);
            }
            catch (RecordOutOfDataViewException) { }
            finally { inRestoreFlag = false; }
        }

        protected internal virtual bool inRestore() { return inRestoreFlag; }

        /// <summary>
        /// Adds a record and, in line mode, picks the row for it (held in the local topRecIdx).
        /// With no current row or no top index the row is 0. On the last row the view scrolls by
        /// one and the row stays last; otherwise the row is the one below the current row. Example:
        /// table size 10 and row 4 give row 5; row 9 scrolls and stays at row 9.
        /// </summary>
        protected internal virtual void addRec(bool doSuffix)
        {
            int topRecIdx;
            int addToRecord = dv.addRecord(doSuffix, false);
            // A negative result from addRecord, or screen mode, leaves the display untouched.
            if (addToRecord > -1 && isLineMode())
            {
                if (currTblRow < 0 || dv.getTopRecIdx() == int.MinValue) /* table without create   add at the end   */
                {
                    dv.setTopRecIdx(0);
                    topRecIdx = 0;
                }
                else if (currTblRow == (tableSize - 1)) // in table window top stays 0		
                {
                    dv.setTopRecIdx(dv.getTopRecIdx() + 1);
                    topRecIdx = currTblRow;
                }
                else  // if need to insert    add at current loc
                    topRecIdx = currTblRow + 1;

                try
                {
                    // Task property 197 is set to 'C' before the new row is made current.
                    task.setProp(197, 'C');
                    setCurrRow(topRecIdx, false, false);
                }
                catch (RecordOutOfDataViewException e) { clientManager.writeErrorToLog("in Form.addRec() " + e.Message); }
                refreshDisplay('T'); // top - to resume first control. (partial refresh of all view here, because needed after openning view.
                               // and need to display ctrls with waterMark and ctrls with repeatable values
            }
        }

        /// <summary>
        /// Removes the current record. An emptied data view (unless the task is stopping) raises
        /// event 37 after switching property 197 to 'C' when task property 202 is true, and event
        /// 14 otherwise. A view that still has records is redrawn.
        /// </summary>
        protected internal virtual void delCurrRec()
        {
            // This must be captured before the removal, because the removal changes the current
            // record index.
            bool currRecWasTop = isLineMode() && dv.getTopRecIdx() == dv.getCurrRecIdx();
            dv.removeCurrRec();
            if (dv.isEmpty() && !task.isTryingToStop())
            {
                if (task.checkProp(202, true))
                {
                    if (task.getMode() != 'C')
                        task.setProp(197, 'C');
                    eventsManager.handleInternalEvent(task, 37);
                }
                else
                    eventsManager.handleInternalEvent(task, 14);
            }
            if (!dv.isEmpty())
            {
                // When the top record was deleted, the view now starts at whatever record became
                // current.
                if (currRecWasTop)
                    dv.setTopRecIdx(dv.getCurrRecIdx());

                if (isLineMode())
                    refreshDisplay('T');           // top - to resume first control. (partial refresh of all view here, because needed after openning view.
                // and need to display ctrls with waterMark and ctrls with repeatable values
                else
                {
                    try
                    {
                        // In screen mode the current index is re-selected with triggers so the
                        // surviving record is loaded before the controls refresh.
                        dv.setCurrRecByIdx(dv.getCurrRecIdx(), true, true, /*executeTriggers*/true);
                    }
                    catch (RecordOutOfDataViewException) { }
                    refreshDisplay('C');
                }
            }
        }

        /// <summary>
        /// Cancels the edit in the data view. When the mode was 'C', it moves back off the
        /// abandoned row and resets property 197: to 'C' if that was the only record, otherwise to
        /// 'M'. An emptied view raises event 37 unless the task is stopping.
        /// </summary>
        protected internal virtual void cancelEdit()
        {
            char currMode, tmpMode;
            int decTblRow = 0;

            currMode = task.getMode();

            // The mode to restore is decided before cancelEdit changes the record count.
            if (dv.getSize() == 1 && currMode == 'C')
                tmpMode = 'C';
            else
                tmpMode = 'M';

            dv.getFieldsTab().invalidate(true, true);

            dv.cancelEdit();

            if (dv.isEmpty() && !task.isTryingToStop())
                eventsManager.handleInternalEvent(task, 37);

            if (!dv.isEmpty())
            {
                if (currMode == 'C')
                {
                    if (isLineMode())
                    {
                        try
                        {
                            // Line mode goes to the row above. Example: row 3 goes to row 2; row 0
                            // gives -1, so row 0 is used, and a top index past the current record
                            // is lowered to it first.
                            decTblRow = getCurrRow() - 1;
                            if (decTblRow < 0 || decTblRow >= tableSize)
                            {
                                int topRecIdx = dv.getTopRecIdx();
                                int currDvRecIdx = dv.getCurrRecIdx();
                                if (topRecIdx > currDvRecIdx)
                                    dv.setTopRecIdx(currDvRecIdx);
                                decTblRow = 0;
                            }
                            dv.getFieldsTab().invalidate(true, true);
                            setCurrRow(decTblRow, false, true);
                        }
                        catch (RecordOutOfDataViewException e)
                        {
                            // A failure is logged only when the target was not row 0, since row 0
                            // may legitimately have no record.
                            if (decTblRow != 0)
                                clientManager.writeErrorToLog("in Form.cancelEdit() " + e.Message);
                        }
                    }
                    else
                    {
                        try
                        {
                            dv.setCurrRecByIdx(dv.getCurrRecIdx(), false, true, /*executeTriggers*/true);
                        }
                        catch (RecordOutOfDataViewException) { clientManager.writeErrorToLog("in Form.cancelEdit() error in Screen mode for Current Record"); }
                    }
                    task.setProp(197, tmpMode);
                    refreshDisplay('F');
                }

                // Controls are refreshed whenever records remain, whatever the mode was.
                refreshDisplay('C');
            }
        }

        /// <summary>
        /// Returns the value of form property 54 as the help URL, or null when there is no property
        /// table or no such property.
        /// </summary>
        protected internal virtual string getHelpUrl()
        {
            if (propTab == null)
                return null;
            Property prop = propTab.getPropById(54);
            return (prop == null) ? null : prop.getValue();
        }

        protected internal virtual Task getTask() { return task; }

        /// <summary>
        /// isScreenMode and isLineMode are exact opposites, both decided only by whether a table
        /// size was set.
        /// </summary>
        protected internal virtual bool isScreenMode() { return tableSize == int.MinValue; }

        private bool isLineMode() { return tableSize > int.MinValue; }

        // PropertyApi
        protected internal virtual Property getProp(int propId)
        {
            if (propTab != null)
                return (propTab.getPropById(propId));
            return null;
        }

        // refresh controls and fields (getVal2Disp) after manipulations that can invalidate ON_EXP
        protected internal virtual void refreshOnExpressions()
        {
            // Every control of this form re-evaluates its expression-driven value.
            for (int i = 0; i < ctrlTab.getSize(); i++)
            {
                Control ctrl = ctrlTab.getCtrl(i);
                ctrl.refreshOnExpression();
            }
        }

        /// <summary>
        /// Walks the tabbing chain from the head; returns null when the chain is empty or nothing
        /// in it is parkable.
        /// </summary>
        protected internal virtual Control getFirstParkableCtrl()
        {
            Control ctrl = ctrlOrderHead;
            while (ctrl != null && !ctrl.isParkable())
                ctrl = ctrl.getNextCtrl();
            return ctrl;
        }

        /// <summary>
        /// Starts after currCtrl, which must be non-null, and returns null when no parkable control
        /// follows.
        /// </summary>
        protected internal virtual Control getNextParkableCtrl(Control currCtrl)
        {
            do
            {
                currCtrl = currCtrl.getNextCtrl();
            } while (currCtrl != null && !currCtrl.isParkable());
            return currCtrl;
        }

        /// <summary>
        /// Backward counterpart of getNextParkableCtrl, with the same precondition and null result.
        /// </summary>
        protected internal virtual Control getPrevParkableCtrl(Control currCtrl)
        {
            do
            {
                currCtrl = currCtrl.getPrevCtrl();
            } while (currCtrl != null && !currCtrl.isParkable());
            return currCtrl;
        }

        /// <summary>
        /// int.MinValue until refreshTable has loaded at least one row.
        /// </summary>
        protected internal virtual int getLastValidRow()
        {
            return lastValidRow;
        }

        protected internal virtual bool formRefreshed() { return formRefreshedFlag; }

        /// <summary>
        /// Enables displayRow without waiting for a controls refresh.
        /// </summary>
        protected internal virtual void setFormRefreshed()
        {
            formRefreshedFlag = true;
        }

        /// <summary>
        /// Initializes each control's subform task inside a GUI command bracket, then builds the
        /// tabbing order outside it.
        /// </summary>
        protected internal virtual void init()
        {
            int parentThreadId = guiManager.beforeGUICommands(task);
            try
            {
                for (int i = 0; i < ctrlTab.getSize(); i++)
                {
                    Control ctrl = ctrlTab.getCtrl(i);
                    ctrl.initSubformTask();
                }
            }
            finally
            {
                guiManager.afterGUICommands(parentThreadId);
            }

            buildTabbingOrder();
        }

        /// <summary>
        /// Rebuilds this form's chain unless rcmpTabOrder is 'N'. The controls are ordered by
        /// Array.Sort using their own comparison. Only controls bound to a field of this task, or
        /// subform controls, are linked; the &amp;&amp; binds tighter than the ||, so subform
        /// controls qualify whatever their field is.
        /// </summary>
        private void buildTabbingOrder()
        {
            if (rcmpTabOrder != 'N')
            {
                int i;

                // Head and tail are cleared so a rebuild starts fresh; if no control qualifies,
                // both stay null.
                ctrlOrderHead = null;
                ctrlOrderTail = null;

                Control[] sortedControls = new Control[ctrlTab.getSize()];

                // build list
                for (i = 0; i < sortedControls.Length; i++)
                {
                    sortedControls[i] = ctrlTab.getCtrl(i);
                }

                // Array.Sort without a comparer relies on Control's own comparison to decide the
                // tab sequence.
                Array.Sort(sortedControls);

                for (i = 0; i < sortedControls.Length; i++)
                {
                    if (sortedControls[i].getField() != null && sortedControls[i].getField().getTask().getTaskId().Equals(getTask().getTaskId()) || sortedControls[i].isSubform())
                        if (ctrlOrderHead == null)
                        {
                            ctrlOrderHead = ctrlOrderTail = sortedControls[i];
                            // The chain ends are cut explicitly, so stale links from an earlier
                            // build cannot leak into the new chain.
                            ctrlOrderHead.setNextCtrl(null);
                            ctrlOrderTail.setPrevCtrl(null);
                        }
                        else
                        {
                            ctrlOrderTail.setNextCtrl(sortedControls[i]);
                            sortedControls[i].setPrevCtrl(ctrlOrderTail);
                            ctrlOrderTail = sortedControls[i];
                            ctrlOrderTail.setNextCtrl(null);
                        }
                }
                // \build list
            }
        }

        /// <summary>
        /// Splices this form's chain into the place of its parent subform control, recurses into
        /// every subform control's form, and, at the top level with an undetermined flag, checks
        /// the merged chain for an expression-valued property 314. Every form met along the chain
        /// is then stamped with 'Y' or 'N'.
        /// </summary>
        protected internal virtual void combineTabbingOrder(Control parentSubformCtrl)
        {
            Control ctrl, prev, next;
            Form form;
            bool hasInvokeExp = false;

            if (rcmpTabOrder != 'N')
            {
                if (ctrlOrderHead == null)
                    buildTabbingOrder();

                if (task.isSubForm())
                {
                    // Example: with the outer chain A ⇄ S ⇄ B, where S is the subform control, and
                    // the inner chain X ⇄ Y, the result is A ⇄ X ⇄ Y ⇄ B, so S drops out of the
                    // traversal.
                    prev = parentSubformCtrl.getPrevCtrl();
                    next = parentSubformCtrl.getNextCtrl();

                    ctrlOrderHead.setPrevCtrl(prev);
                    ctrlOrderTail.setNextCtrl(next);

                    if (prev != null)
                        prev.setNextCtrl(ctrlOrderHead);
                    if (next != null)
                        next.setPrevCtrl(ctrlOrderTail);
                }

                for (int i = 0; i < ctrlTab.getSize(); i++)
                {
                    ctrl = ctrlTab.getCtrl(i);
                    if (ctrl.isSubform())
                    {
                        form = ctrl.getSubformTask().getForm();
                        {
                            form.combineTabbingOrder(ctrl);
                        }
                    }
                }

                // Runs only for the outermost form and only the first time, because the stamp
                // below sets the flag to 'Y' or 'N' on every form it reaches.
                if (parentSubformCtrl == null && rcmpTabOrder == '\0')
                {
                    ctrl = ctrlOrderHead;
                    // When the first control is a subform control, the scan starts at that
                    // subform's head, which is now spliced in its place.
                    if (ctrl.isSubform())
                    {
                        ctrl = ctrl.getSubformTask().getForm().ctrlOrderHead;
                    }

                    while (ctrl != null)
                    {
                        Property prop = ctrl.getProp(314);

                        if (prop != null && prop.isExpression())
                        {
                            //we got a dynamic TABBING order					
                            hasInvokeExp = true;
                            // One expression-valued property 314 is enough to mark the whole chain
                            // as needing recomputation.
                            break;
                        }
                        else if (ctrl == ctrlOrderTail)
                            break;
                        ctrl = ctrl.getNextCtrl();
                    }

                    ctrl = ctrlOrderHead;
                    if (ctrl.isSubform())
                    {
                        ctrl = ctrl.getSubformTask().getForm().ctrlOrderHead;
                    }
                    while (ctrl != null)
                    {
                        // Sets the flag on the form owning each control, so subform forms receive
                        // the same value as the top form.
                        ctrl.getForm().rcmpTabOrder = hasInvokeExp ? 'Y' : 'N';

                        if (ctrl == ctrlOrderTail)
                            break;

                        ctrl = ctrl.getNextCtrl();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing before the task has started. It rebuilds this form's chain, recursively
        /// rebuilds the subform chains without combining them, and combines only from the first
        /// call.
        /// </summary>
        protected internal virtual void rcmpTabbingOrder(bool first)
        {
            if (!getTask().isStarted())
                return;

            Control ctrl, parentSubformCtrl;
            Form form;

            if (first && getTask().isSubForm())
            {
                // A temporary control carries the current outer neighbours (before the head and
                // after the tail), so combineTabbingOrder can splice the rebuilt chain back into
                // the same place.
                parentSubformCtrl = new Control(clientManager);
                parentSubformCtrl.setPrevCtrl(ctrlOrderHead.getPrevCtrl());
                parentSubformCtrl.setNextCtrl(ctrlOrderTail.getNextCtrl());
            }
            else parentSubformCtrl = null;

            buildTabbingOrder();

            for (int i = 0; i < ctrlTab.getSize(); i++)
            {
                ctrl = ctrlTab.getCtrl(i);
                if (ctrl.isSubform())
                {
                    form = ctrl.getSubformTask().getForm();
                    form.rcmpTabbingOrder(false);
                }
            }

            if (first)
                combineTabbingOrder(parentSubformCtrl);
        }

        /// <summary>
        /// Parks on the first control that accepts invoke, starting at the head, and throws
        /// ApplicationException with the cannot-park message if none does.
        /// </summary>
        protected internal virtual void moveToFirstCtrl(bool subTree, bool moveByTab)
        {
            bool invokedOk = false;
            Control ctrl = ctrlOrderHead;

            // With subTree, leading controls of type 'F' are skipped and the walk then follows
            // prev links to the very start of the merged chain.
            if (subTree)
            {
                while (ctrl.getType() == 'F')
                    ctrl = ctrl.getNextCtrl();

                while (ctrl.getPrevCtrl() != null)
                    ctrl = ctrl.getPrevCtrl();
            }

            invokedOk = moveToFirstParkableCtrl(ctrl, moveByTab);
            if (!invokedOk)
                throw new ApplicationException(clientManager.getMessageString(MsgInterface.RT_STR_CRSR_CANT_PARK));
        }

        /// <summary>
        /// Tries invoke forward from ctrl until one control accepts; a null start returns false.
        /// </summary>
        private bool moveToFirstParkableCtrl(Control ctrl, bool moveByTab)
        {
            bool invokedOk = false;
            while (ctrl != null)
            {
                invokedOk = ctrl.invoke(moveByTab);
                if (invokedOk)
                    break;
                ctrl = ctrl.getNextCtrl();
            }
            return invokedOk;
        }

        /// <summary>
        /// True while refreshDisplay is running, so other code can detect a refresh in progress.
        /// </summary>
        protected internal virtual bool inRefreshDisplay() { return inRefreshDisp; }

        protected internal virtual void removeRefsToCtrls()
        {
            for (int i = 0; i < ctrlTab.getSize(); i++)
            {
                // Asks each control to drop its reference from its field.
                ctrlTab.getCtrl(i).removeRefFromField();
            }
        }

        /// <summary>
        /// Name lookup, overloading the index lookup above; the column join in initInnerObjects
        /// relies on these overloads.
        /// </summary>
        protected internal virtual Control getCtrl(string ctrlName)
        {
            return ctrlTab.getCtrl(ctrlName);
        }


        /// <summary>
        /// The flag is read only by the page-move recovery in moveInView.
        /// </summary>
        protected internal virtual void setSuffixDone()
        {
            suffixDone = true;
        }

        /// <summary>
        /// Linear scan returning the first subform control whose subform task id matches, or null.
        /// </summary>
        protected internal virtual Control getSubFormControl(string taskId)
        {
            Control ctrl = null;
            for (int i = 0; i < ctrlTab.getSize(); i++)
            {
                ctrl = ctrlTab.getCtrl(i);
                if (ctrl.isSubform() && ctrl.getSubformTaskId().Equals(taskId))
                    return ctrl;
            }
            return null;
        }

        /// <summary>
        /// During setCurrRow this is the row being moved to; afterwards it equals the current row.
        /// </summary>
        protected internal virtual int getDestinationRow() { return destTblRow; }

        /// <summary>
        /// Delegates with the extra true argument passed unchanged.
        /// </summary>
        protected internal int getControlIdx(Control ctrl)
        {
            return ctrlTab.getControlIdx(ctrl, true);
        }

        /// <summary>
        /// Ignores subform controls at the two ends of the chain. With a null curr, moving forward
        /// gives the first control and moving back gives null. Forward from the last control gives
        /// the first control if task property 226 is true, otherwise null. Backward from the first
        /// control gives null; any other move follows the chain links.
        /// </summary>
        protected internal Control getNextTabCtrl(Control curr, bool forward)
        {
            bool circular = task.checkProp(226, true);
            Control last = ctrlOrderTail;
            Control first = ctrlOrderHead;

            for(;last.isSubform(); last=last.getPrevCtrl());
            for(;first.isSubform(); first=first.getNextCtrl());
                
            if (curr == null)
            {
                if (forward)
                    curr = first;
            }
            else if (curr == last && forward != false)
            {
                if (circular)
                    curr = first;
                else
                    curr = null;
            }
            else if (curr == first && forward == false)
                curr = null;
            else if (forward)
                curr = curr.getNextCtrl();
            else
                curr = curr.getPrevCtrl();

            return curr;
        }
        
        /// <summary>
        /// Returns the tail, stepping back over trailing subform controls.
        /// </summary>
        protected internal Control getLastTabbedCtrl()
        {
            Control last = ctrlOrderTail;
            for (; last.isSubform(); last = last.getPrevCtrl()) ;
            return last;
        }

        /// <summary>
        /// Counts the controls of this task that come before dst in the merged chain. Example: with
        /// the chain A (this task), X (subform task), B (this task) and dst B, the result is 1.
        /// Returns -1 when dst is null or is not found before the tail.
        /// </summary>
        protected internal int ctrlTabOrderIdx(Control dst)
        {
            int idx = -1;
            if (dst == null) return idx;

            idx = 0;
            Control current = ctrlOrderHead;

            while (current != ctrlOrderTail && current != dst)
            {
                if (current.getTask() == task)
                    idx++;
                current = current.getNextCtrl();
            }

            if (current == ctrlOrderTail && current != dst)
                return -1;

            return idx;
        }

        public void setSubFormCtrl(Control subFormCtrl)
        {
            this.subFormCtrl = subFormCtrl;
        }

        public Control getSubFormCtrl()
        {                                               
            return subFormCtrl;
        }

        /// <summary>
        /// Decided only by whether setSubFormCtrl was given a control.
        /// </summary>
        public bool isSubForm()
        {
            return subFormCtrl != null;
        }
    }
}
