
/*
 * Runs the client's event cycle: runtime events are queued by addToTail, drained by handleEvents,
 * and each one is dispatched by handleEvent through commonHandlerBefore, then the matching
 * handlers found by EventHandlerPosition, then commonHandler, then commonHandlerAfter.
 * handleInternalEvent sends internal codes at or above FORCE_EVENTS_THRESHOLD (record and control
 * prefix, suffix and verify) through that full pipeline, while most lower codes go straight to
 * commonHandler. All steps share stopExecutionFlag, which halts the rest of a chain and by default
 * empties the queue. Recovery paths often clear it, run a prefix event, then set it again without
 * clearing the queue. A stack of runtime events mirrors the nesting of handling, and force-exit
 * state held across one handleEvent call adds suffix and prefix events around a user handler.
 */
namespace browserClient
{
	/// <summary> 
	/// This class represents the run time event system.
	/// It maintains a queue of events, and implements a handling method per event type.
	/// </summary>
	internal class EventsManager
	{
		/// <summary>
		/// Force-exit kinds returned by a user event's forceExit(). handleForceExitBefore treats
		/// NONE and '\0' alike as no forced exit. CONTROL, RECORD_PRE and RECORD_POST close a
		/// control-level task's control first. Both RECORD kinds also run the record suffix. POST
		/// reopens the record before the handler and PRE after it. EDITING commits the typed value
		/// into the field instead.
		/// </summary>
		private const char FORCE_EXIT_NONE = 'N'; 
		private const char FORCE_EXIT_EDITING = 'E'; 
		private const char FORCE_EXIT_CONTROL = 'C'; 
		private const char FORCE_EXIT_RECORD_PRE = 'R'; 
		private const char FORCE_EXIT_RECORD_POST = 'P'; 
		
		/// <summary>
		/// Selection modes read from the first character of property 59 in selectProg. PROMPT
		/// raises the selection event as soon as the control is entered. AFTER raises internal
		/// event 63 once the selection command has been queued.
		/// </summary>
		private const char SELECT_MODE_AFTER = 'A'; 
		private const char SELECT_MODE_PROMPT = 'P';

		/// <summary>
		/// Passed as the flag argument of checkProp, currRecCompute and getBrkLevel; each call site
		/// passes either this value or its negation.
		/// </summary>
		private const bool REAL_ONLY = true;
		
		/// <summary>
		/// The only non-empty value eventScope takes; isEventScopeTrans compares against it and
		/// clearEventScope resets the field to '\0'.
		/// </summary>
		private const char EVENT_SCOPE_TRANS = 'T';

		// internal events from this code on are handled through the handlers
		private const int FORCE_EVENTS_THRESHOLD = 1000;
		/// <summary>
		/// These codes are all at or above the threshold, so handleInternalEvent routes them
		/// through handleEvent with propagation off by default. Their built-in behaviour lives in
		/// commonHandlerBefore and commonHandlerAfter, not in commonHandler.
		/// </summary>
		private const int EVENT_REC_PREFIX = 1003;
		private const int EVENT_REC_SUFFIX = 1004;
		private const int EVENT_CTRL_PREFIX = 1005;
		private const int EVENT_CTRL_SUFFIX = 1006;
		private const int EVENT_CTRL_VERIFY = 1007;

        /// <summary>
        /// Plain values stored by the setters near the end of the class and read back by the
        /// matching getters; nothing else in this class reads them.
        /// </summary>
        private int ver;
		private int subver;
		private string contextId = null;
		private string httpReq = null;
		private CompMainPrgTable compMainPrgTab = null;

        /// <summary>
        /// Pending events in arrival order. addToTail fills it. handleEvents and buildXML drain it.
        /// setStopExecution(true) with the default argument empties it.
        /// </summary>
        private Queue eventsQueue = new Queue(0);
		/// <summary>
		/// This queue and guiCmdsQueue are created in the constructor and only handed out through
		/// their getters here.
		/// </summary>
		private Queue jsEventsQueue;
        private Queue guiCmdsQueue;
		/// <summary>
		/// Set through setEndOfWork, which also signals the client manager when the value becomes
		/// true.
		/// </summary>
		private bool endOfWork = false;
		/// <summary>
		/// True only while handleNonReversibleEvent is handling code 13 or 14; reset in its finally
		/// block so an exception cannot leave it set.
		/// </summary>
		private bool isNonReversibleExit = false;
		
		/// <summary>
		/// Shared halt signal. Any prefix, suffix, verify or confirmation step may set it, and each
		/// later step checks it and returns early. handleEvents clears it at the start of each
		/// cycle.
		/// </summary>
		private bool stopExecutionFlag = false;
		/// <summary>
		/// Force-exit state for the handleEvent call that set it. While isHandlingForceExit is
		/// true, nested handleEvent calls skip handleForceExitBefore. The owning call resets both
		/// fields after handleForceExitAfter.
		/// </summary>
		private bool isHandlingForceExit = false;
		private char forceExitType = FORCE_EXIT_NONE;

		/// <summary>
		/// Stack of events being handled. handleEvent, commonHandler and the HandlersTable overload
		/// each push one event and pop it in a finally block, so the top is always the innermost
		/// event being handled.
		/// </summary>
		private System.Collections.Stack rtEvents = new System.Collections.Stack();
		
		/// <summary>
		/// Set at the start of each handleEvent from the task's last parked control, so after
		/// nested calls these reflect the most recently started event, not the outer one.
		/// </summary>
		private Field currField; // applicative event - current field
		private Control currCtrl;
		private bool initialized = false;

		/// <summary>
		/// Turned on only for the duration of the server call in failTaskOverlay and read through
		/// ignoreUnknownAbort.
		/// </summary>
		private bool ignoreUnknownAbortFlag = false; // special cases where we want to ignore aborts that are not relevant for the client
		private char eventScope;

		private readonly Server server;
		private readonly ClientManager clientManager;
		private readonly GUIManager guiManager;

		/// <summary>
		/// Created here and registered with the server in the constructor; handleEvent and the
		/// record prefix path add flow entries to it.
		/// </summary>
		private readonly FlowMonitorQueue flowMonitor;

		/// <summary>
		/// Requires the client manager to already supply its server and GUI manager, because they
		/// are cached in readonly fields and used without null checks.
		/// </summary>
		protected internal EventsManager(ClientManager clientManager_)
		{
			clientManager = clientManager_;
			server = clientManager.getServer();
			guiManager = clientManager.getGUIManager();
			
			jsEventsQueue = new Queue(0);
			guiCmdsQueue = new Queue(0);
			
			flowMonitor = new FlowMonitorQueue(clientManager);
			server.setFlowMonitor(flowMonitor);
		}
		
		/// <summary>
		/// The first call only marks the manager initialized. Any later call also drops force-exit
		/// state and the current field, and signals end of work through setEndOfWork(true).
		/// </summary>
		protected internal virtual void  init()
		{
			if (initialized)
			{
				isHandlingForceExit = false;
				forceExitType = FORCE_EXIT_NONE;
				currField = null;
				setEndOfWork(true);
			}
			initialized = true;
		}
		
		// adding an event to the queue
		protected internal virtual void  addToTail(RunTimeEvent rtEvt)
		{
			// Events added while handleEvents is looping are picked up in the same cycle, because
			// the loop re-tests the queue before each event.
			eventsQueue.put(rtEvt);
		}
		
		// removing an event from the queue
		private RunTimeEvent getEvent()
		{
			// Also used by buildXML, so queued events are either handled or serialized but not
			// both.
			return (RunTimeEvent) eventsQueue.get(true);
		}

		// events handling cycle
		protected internal virtual void  handleEvents()
		{
			// Re-read after each event at 142, because handling can switch the current window or
			// start aborting it.
			MGData currMGD = clientManager.getCurrMGData();
			// Clearing the flag does not touch the queue; only a true value with the default
			// argument empties it.
			setStopExecution(false);

			// Ends when the queue is empty or a handler has stopped execution; stopping normally
			// empties the queue too, so later events are dropped.
			while (!eventsQueue.isEmpty() && !stopExecutionFlag)
			{
				// do not request the next event if the current MG_Desc is being aborted
				while (currMGD != null && currMGD.isAborting())
				{
					// Skips aborting MG data by climbing to the parent and making it the current
					// window; if no non-aborting ancestor exists the loop breaks at 118 and leaves
					// the remaining events queued.
					currMGD = currMGD.getParentMGdata();
					if (currMGD != null)
					{
                        clientManager.setCurrWindow(clientManager.getMgDataTab().getMgDataIdx(currMGD));
					}
				}
				
				if (currMGD == null)
					break;
				
				RunTimeEvent evt = getEvent();
				
				// An event queued without a task is attached to the task owning the last focused
				// control, climbing past aborting parents, and gets that task's last parked
				// control. With no focused control at all, the event is discarded by the continue.
				if (evt.getTask() == null)
				{
					Control lastFocused = clientManager.getLastFocusedControl();
					if (lastFocused == null)
					{
						continue;
					}
					Task ownerTask = lastFocused.getTask();
					while (ownerTask != null && ownerTask.isAborting())
					{
						ownerTask = ownerTask.getParent();
					}
					if (ownerTask != null)
					{
						evt.setCtrl(ownerTask.getLastParkedCtrl());
						evt.setTask(ownerTask);
					}
				}
				// handleEvent may itself raise further events synchronously, which run nested
				// inside this call rather than through the queue.
				handleEvent(evt);
				currMGD = clientManager.getCurrMGData();
			}
			
            // execute last GUI script left
			guiManager.execJSqueue();
		}

		// event handling
		protected internal virtual void  handleEvent(RunTimeEvent rtEvt)
		{
			EventHandler handler = null;
			EventHandlerPosition position = new EventHandlerPosition(clientManager);
			
			Task task = rtEvt.getTask();
			Task pCntxtTask = null;
			Control currCtrl = task.getLastParkedCtrl();
			
			KeyboardItem currKbdItm;
			bool overRidedEventSet = false;
			bool propagate;
			bool rcBefore; // indicates return code of common handler before
			bool preventRtEvt = false; // Prevent push & pop of runtime event
			bool taskEnded = false;
			EventHandler.RetVals retVals = null;
			RunTimeEvent currBeforeEvt = null; // used to fire Before Event when Move is cancelled
			bool useActiveView = false;
			bool isTab = rtEvt.isTabMovement(); // true if current event is 'moveTab' (SHIFT/TAB)

			// currField follows the task's parked control, not the event's own control, so a click
			// on another control still reports the field being left.
			if (currCtrl != null)
				currField = currCtrl.getField();
			else
				currField = null;
			this.currCtrl = currCtrl;

			// internal events that are handled by the handlers are not propagated unless a handler asks for it
			if (rtEvt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && rtEvt.getInternalCode() >= FORCE_EVENTS_THRESHOLD)
				propagate = false;
			else
				propagate = true;

			// setMoveByTab's return value is handed back in the finally block, so the tab-move
			// state is restored even when a handler throws.
			if (isTab)
				useActiveView = clientManager.setMoveByTab(true);
			
			try
			{
				// Exactly one entry is pushed for this call. The swaps below replace the top
				// rather than adding to it, and the finally block pops it.
				pushRtEvent(rtEvt); 
				
				// carry out common handler before after events level push
				rcBefore = commonHandlerBefore(rtEvt);
				
				// When commonHandlerBefore returns false, no handler and no commonHandler runs,
				// but commonHandlerAfter still runs with rcBefore false so it can skip its own
				// work.
				if (rcBefore)
				{
					// position walks the handlers that match the event across the relevant tasks;
					// getNext returns null when none remain.
					position.init(rtEvt);

					handler = position.getNext();
					while (handler != null)
					{
						try
						{
							// Each handler runs in the context of the task that raised the event;
							// the previous context task is put back in the finally block even when
							// the handler throws.
							pCntxtTask = handler.getTask().getContextTask();
							handler.getTask().setContextTask(rtEvt.getTask()); // execute code in the context of the task that invoked this event
							
							// the following code will activate handlers for specific events with forced exit (e.g. on control etc.)
							if (!isHandlingForceExit && ConstInterface.EVENT_TYPE_USER == handler.getEvent().getType() && handleForceExitBefore(handler.getEvent(), rtEvt))
							{
								// Marks this call as the owner of the force exit, so only this
								// call runs handleForceExitAfter and clears the force-exit fields
								// at 309.
								overRidedEventSet = true;
							}

							// push specific event under common event's level
							if (!rtEvt.equals(handler.getEvent()))
							{
								// For a system event, when the handler was matched through a
								// specific event and the key is the current keyboard item, the GUI
								// is told this is a runtime-originated event.
								if (rtEvt.getType() == ConstInterface.EVENT_TYPE_SYSTEM)
								{
									currKbdItm = clientManager.getCurrKbdItm();
									if (currKbdItm != null && currKbdItm.equals(rtEvt.getKbdItm()))
										guiManager.setMagicEvent(true);
								}

								// Keeps the original event. If the handler reports itself
								// disabled, the code at 254 puts it back on the stack and hands it
								// to getNext.
								currBeforeEvt = rtEvt; // Used to push back RtEvt before Event execution,
								// in case it's disabled by Move
								rtEvt = new RunTimeEvent(handler.getEvent(), rtEvt);
																	
								// Marks that rtEvt is now a copy built from the handler's event;
								// while true, getNext is given that copy.
								preventRtEvt = true;

								// Replaces the top of the stack with the handler-specific event
								// instead of pushing, keeping one entry for this call.
								popRtEvent();
								pushRtEvent(rtEvt);
							}
							else
							{
								preventRtEvt = false;
							}

							// The record-suffix flag on the task is set only for the duration of
							// this handler's execution and cleared right after it.
							if (rtEvt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && rtEvt.getInternalCode() == EVENT_REC_SUFFIX)
							{
								rtEvt.getTask().setInRecordSuffix(true);
							}

							retVals = handler.execute(rtEvt);

							if (rtEvt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && rtEvt.getInternalCode() == EVENT_REC_SUFFIX)
							{
								rtEvt.getTask().setInRecordSuffix(false);
							}

							// The last executed handler decides propagation; false stops further
							// handlers and also suppresses commonHandler at 298.
							propagate = retVals.propagate;

							// A disabled handler swaps the stack back to the original event so the
							// remaining handlers see the event as it arrived.
							if (!retVals.enabled)
							{
								// Move is cancelled, pops runTimeEvt and continues
								// Inner events pushed back to stack
								if (preventRtEvt)
								{
									rtEvt = currBeforeEvt;
									currBeforeEvt = null;
									preventRtEvt = false;
									
									popRtEvent();
									pushRtEvent(rtEvt);
								}
							}
							
							// When the handler requested the task to end, endTask runs now; if the
							// task actually ended, the loop stops and both commonHandler and
							// commonHandlerAfter are skipped.
							if (task.getExecEndTask())
							{
								taskEnded = task.endTask(true, false);
								if (taskEnded)
									break;
							}
							
							// Clears a stop raised during a record prefix and jumps back to the
							// loop test without the propagate check below; the finally still
							// restores the context task first.
							if (rtEvt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && rtEvt.getInternalCode() == EVENT_REC_PREFIX && stopExecution())
							{
								setStopExecution(false); // reset STOP flag to inform the next handlers in the event
								continue;
							}
						}
						finally
						{
							handler.getTask().setContextTask(pCntxtTask);
						}

						// A handler that did not propagate ends the search for further handlers.
						if (!propagate)
						{
							break;
						}

						// GetNext is called with rtEvt, in case of being disabled by Move
						if (preventRtEvt)
							handler = position.getNext(rtEvt);
						else
							handler = position.getNext();
						
						// A flow-monitor entry is added only when another handler is about to run.
						if (null != handler)
						{
							flowMonitor.addTaskEvent(rtEvt.getBrkLevel(REAL_ONLY), 2);
						}
					}
					
					// The built-in behaviour runs only when the last handler propagated and the
					// task is still alive.
					if (propagate && !taskEnded)
					{
						commonHandler(rtEvt);
					}
				}
				
				// Runs even when commonHandlerBefore failed, passing rcBefore so suffix events can
				// still restore state.
				if (!taskEnded)
				{
					commonHandlerAfter(rtEvt, rcBefore);
				}
				
				// Only the call that started the force exit finishes it; nested calls leave
				// isHandlingForceExit untouched.
				if (overRidedEventSet && isHandlingForceExit)
				{
					handleForceExitAfter(rtEvt);
					isHandlingForceExit = false;
					forceExitType = FORCE_EXIT_NONE;
				}
			}
			finally
			{
				// Restores the tab-move state and pops this call's stack entry even if anything
				// above threw.
				if (isTab)
					clientManager.setMoveByTab(useActiveView);
				popRtEvent();
			}
			
			// Flushes GUI script produced by this event before control returns to the caller or
			// the next queued event.
			guiManager.execJSqueue();
		} // handleEvent
			

		// returns true for overriding event set to 'stand alone' web version
		private bool handleForceExitBefore(Event event_Renamed, RunTimeEvent rtEvt)
		{
			// Kept in a field because commonHandlerBefore reads it while handling the control
			// suffix raised below.
			forceExitType = event_Renamed.userEvt.forceExit();
			Control ctrl;
            Task task;
			bool rcdToBeDeleted = false;
			int recId=0;
			// Returns false for no force exit or for an immediate event. The field above is still
			// overwritten in that case, but isHandlingForceExit stays false.
			if (forceExitType == '\0' || forceExitType == FORCE_EXIT_NONE || rtEvt.isImmediate())
				return false;
			// From here on nested handleEvent calls skip force-exit processing until the owning
			// call clears this flag.
			isHandlingForceExit = true;
			task = rtEvt.getTask();
			Record currRec = task.getDataView().getCurrRec();
			// Remembers a newly inserted record, so that if the record suffix below is stopped
			// that same record can be put back into insert mode.
			if (currRec!=null && currRec.getMode() == ConstInterface.OP_INSERT && currRec.isNewRec())
			{
				rcdToBeDeleted = true;
				recId = currRec.getId();
			}
			/* closing control event before closing area event, for all cases where forceExit is possible */
			if (forceExitType != FORCE_EXIT_NONE && forceExitType != FORCE_EXIT_EDITING && task.getLevel() == ConstInterface.TASK_LEVEL_CONTROL)
			{
				// Closes the parked control for CONTROL, RECORD_PRE and RECORD_POST when the task
				// is at control level. Example: RECORD_PRE at control level runs the control
				// suffix here, its after-path moves the level to record, and the test at 354 then
				// passes.
				ctrl = task.getLastParkedCtrl();
				handleInternalEvent(ctrl, EVENT_CTRL_SUFFIX);
			}

			// Both record kinds run the record suffix only when a record is open; the control
			// suffix above may have just brought the task to that level.
			if (forceExitType == FORCE_EXIT_RECORD_PRE || forceExitType == FORCE_EXIT_RECORD_POST)
			{
				if (task.getLevel() == ConstInterface.TASK_LEVEL_RECORD)
				{
					handleInternalEvent(task, EVENT_REC_SUFFIX);
					// A successful suffix in create mode sets property 197 to modify mode; a
					// stopped suffix leaves the mode as it was.
					if (task.getMode() == ConstInterface.TASK_MODE_CREATE && !stopExecutionFlag)
					{
						task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
					}
					
					// When the suffix was stopped on the same new record while the task is still
					// in create mode, the record's mode is cleared and it restarts as an insert,
					// so the user stays on an insertable record.
					Record recAfterSuffix = task.getDataView().getCurrRec();
					if (recAfterSuffix != null && stopExecutionFlag)
					{
						if (rcdToBeDeleted && recId == recAfterSuffix.getId() && task.getMode() == ConstInterface.TASK_MODE_CREATE)
						{
							recAfterSuffix.clearMode();
							recAfterSuffix.restart(ConstInterface.OP_INSERT);
						}
					}
				}
			}

			// RECORD_POST reopens the record before the handler runs, but only when the suffix
			// succeeded and left the task at task level; handleForceExitAfter then skips this
			// step.
			if (forceExitType == FORCE_EXIT_RECORD_POST && !stopExecutionFlag && task.getLevel() == ConstInterface.TASK_LEVEL_TASK)
			{
				handleInternalEvent(task, EVENT_REC_PREFIX);
			}
			
			// EDITING does not close anything. It validates the control's on-screen value without
			// updating the control, then writes it into the field.
			if (forceExitType == FORCE_EXIT_EDITING)
			{
				Control srcEvtCtrl = rtEvt.getCtrl();

				//validate and update control
				if (srcEvtCtrl != null && srcEvtCtrl.getField() != null && srcEvtCtrl.modifiedByUser())
				{
					// The value is read from the GUI because the user's typing is not yet stored
					// in the control.
					string pCtrlVal = guiManager.getCtrlVal(srcEvtCtrl);
					if (validCtrlValue(pCtrlVal, srcEvtCtrl, false))
					{
						// buildPicture compares the control's stored value with the typed one;
						// evaluate decides whether the result is null before the field is set.
						ValidationDetails valDetails = srcEvtCtrl.buildPicture(srcEvtCtrl.getValue(), pCtrlVal);
						valDetails.evaluate();
						srcEvtCtrl.getField().setValueAndStartRcmp(srcEvtCtrl.getMgValue(pCtrlVal, task.getCompIdx()), valDetails.getIsNull(), true, false);
					}
				}
			}

			// True tells handleEvent this call owns the force exit.
			return true;
		}

		// ForceExitAfter -> create fake event -> throw fake event back
		private void  handleForceExitAfter(RunTimeEvent rtEvt)
		{
			Control ctrl;
			Task task;
			
			// Read from the event that was handled, which may be the handler-specific copy made in
			// handleEvent.
			char forceExit = rtEvt.userEvt.forceExit();
			
			// Every kind except RECORD_POST reopens the record here, after the handler, when the
			// task is back at task level.
			if (forceExit != FORCE_EXIT_RECORD_POST)
			{
				task = rtEvt.getTask();
				if (task.getLevel() == ConstInterface.TASK_LEVEL_TASK)
				{
					handleInternalEvent(task, EVENT_REC_PREFIX);
				}
			}
			
			// Re-enters the event's control so the user is parked again after the forced exit.
			ctrl = rtEvt.getCtrl();
			if (ctrl != null)
			{
				handleInternalEvent(ctrl, EVENT_CTRL_PREFIX);
			}
			
			// For EDITING the field's display is refreshed from the value committed before the
			// handler.
			if (forceExit == FORCE_EXIT_EDITING)
			{
				Control srcEvtCtrl = rtEvt.getCtrl();
				if (srcEvtCtrl != null && srcEvtCtrl.getField() != null)
				{
					srcEvtCtrl.getField().updateDisplay();
				}
			}
		}

		// firing of events to specific desc instance
		protected internal virtual void  handleEvents(HandlersTable handlersTab, RunTimeEvent rtEvt)
		{
			// Unlike handleEvent, this path skips commonHandlerBefore, commonHandler and
			// commonHandlerAfter, and ignores handler return values, so a handler that does not
			// propagate does not stop later ones in the table.
			try
			{
				pushRtEvent(rtEvt); // push event to all events level
				
				for (int i = 0; i < handlersTab.getSize(); i++)
				{
					EventHandler handler = handlersTab.getHandler(i);
					// Expression events run every handler in the table; other events run only
					// handlers that match them specifically or generally.
					if ((rtEvt.getType() == ConstInterface.EVENT_TYPE_EXPRESSION) || handler.isSpecificHandlerOf(rtEvt) || handler.isNonSpecificHandlerOf(rtEvt))
					{
						handler.execute(rtEvt);
					}
				}
			}
			finally
			{
				popRtEvent(); // pop event from all events level
			}			
		}
		
		// common handler before path: record storing, etc. - before propagation
		private bool commonHandlerBefore(RunTimeEvent evt)
		{
			// ctrlRow0 and beginOprd start at int.MinValue, which this method treats as not set.
			Task task = evt.getTask();
			int ctrlRow0 = int.MinValue;
			int beginOprd = int.MinValue;

			// A stopped or aborting task gets no handlers at all; handleEvent then skips straight
			// to commonHandlerAfter with rcBefore false.
			if (stopExecutionFlag || task.isAborting())
			{
				return false;
			}
			
			// Only internal events have before-logic; every other event type returns true at the
			// end.
			if (evt.getType() == ConstInterface.EVENT_TYPE_INTERNAL)
			{
				MGData currMGD = task.getMGData();
				Form form = task.getForm();
				int lineInTable = evt.getLineInTable();
				Control ctrl = evt.getCtrl();
				Control lastFocusedCtrl;
				currMGD.getServerCmdsTab();
				
				DataView dataView = task.getDataView();
				Record currRec = dataView.getCurrRec();
				int internalCode = evt.getInternalCode();
				
				// The last focused control is read between beforeGUICommands and afterGUICommands;
				// the finally makes sure the closing call happens even if reading throws.
				try
				{
					beginOprd = guiManager.beforeGUICommands(task);
					lastFocusedCtrl = clientManager.getLastFocusedControl();
				}
				finally
				{
					guiManager.afterGUICommands(beginOprd);
				}

				switch (internalCode)
				{
					// For code 302 on a hypertext control with property 14, the URL is refreshed
					// and opened in a browser window. All three codes then do the button work
					// below for button controls only; other controls fall through to return true.
					case 18:
					case 242:
					case 302:
						if (internalCode == 302 && ctrl.getType() == ConstInterface.CTRL_TYPE_HYPERTEXT && ctrl.getProp(14) != null)
						{
							ctrl.getProp(14).refreshDisplay(true, int.MinValue);
							guiManager.openNewBrowserWindowURLctrl(ctrl);
							guiManager.setMagicEvent(true);
						}

						// Non-buttons stop here and the event goes on to its handlers normally.
						if (ctrl.getType() != ConstInterface.CTRL_TYPE_BUTTON)
						{
							break;
						}
						// The button's own runtime event is built once and cached on the control.
						// Its data comes from property 234's XML, fed through the shared parser,
						// which is reset afterwards. With no property 234 the cached event has
						// type NONE.
						if (ctrl.isRtEvtNull())
						{
							RunTimeEvent rtEvt = new RunTimeEvent(task);
							rtEvt.setCtrl(ctrl);
							Property prop = ctrl.getProp(234);
							if (prop != null)
							{
								XMLparser xmlParser = clientManager.getXMLParser();
								xmlParser.setXMLdata(prop.getValue());
								xmlParser.setCurrIndex(0);
								rtEvt.fillData(task);

								xmlParser.setXMLdata( null );
								xmlParser.setCurrIndex(0);
							}
							else
							{
								rtEvt.setType(ConstInterface.EVENT_TYPE_NONE);
							}
							
							ctrl.setRtEvt(rtEvt);
						}

						// if event is "none", no processing
						RunTimeEvent rtEvent = ctrl.getRtEvt();
						// A NONE event is cached too, so later clicks on the same button skip this
						// work and do nothing here.
						if (ConstInterface.EVENT_TYPE_NONE == rtEvent.getType())
						{
							break;
						}
						// The button's event is queued rather than handled now, so it runs after
						// the current event finishes.
						rtEvent.setArgList( null );
						rtEvent.setPublicName();
						addToTail(rtEvent); // put event in queue
						break;

					case 33: 
						guiManager.writeToStatus(""); // clear abort message
						break;

					// When selectProg actually sends a selection request, the handlers for 301 are
					// skipped; otherwise they run as usual.
					case 301:
						if (!selectProg(ctrl, false))
						{
							break;
						}
						return false;

					// Both codes set the level to task. 1001 then skips its handlers, while 1002
					// runs them and commonHandlerAfter sets the level to none.
					case 1001:
						task.setLevel(ConstInterface.TASK_LEVEL_TASK);
						return false;

					case 1002:
						task.setLevel(ConstInterface.TASK_LEVEL_TASK);
						break;

					// Opens a record: optionally moves to the clicked table line, checks the end
					// condition, saves original data for cancel and moves the level from task to
					// record.
					case EVENT_REC_PREFIX:
						task.setAfterRetry(false);
						// A task that has not started yet does not open records.
						if (!task.isStarted())
						{
							return false;
						}

						// A line number is given only for table forms with a line set; otherwise
						// the current record is used.
						if (form.getTableSize() > int.MinValue && lineInTable > int.MinValue)
						{
							while ((!dataView.recExists(dataView.getTopRecIdx() + lineInTable)) && (lineInTable > 0))
								lineInTable--;
								
							if (lineInTable >= 0)
							{
								// Mode, row and record id are saved before moving, because
								// setCurrRow may fail and the catch below needs them to restore
								// the old row.
								Record prevCurrRec = dataView.getCurrRec();
								char originalMode = task.getMode();
								int currRecDataviewId = (prevCurrRec != null ? prevCurrRec.getId() : int.MinValue);
								try
								{
									ctrlRow0 = form.getCurrRow();
									form.setCurrRow(lineInTable, true, false);
									// A previous record that no longer exists in the data view
									// forces a redraw of the table and current record.
									if ((prevCurrRec != null) && (!dataView.recExistsById(prevCurrRec.getId())))
									{
										form.refreshDisplay(ConstInterface.TASK_REFRESH_TABLE);
										form.refreshDisplay(ConstInterface.TASK_REFRESH_CURR_REC);
									}
									currRec = dataView.getCurrRec();
								}
								catch (RecordOutOfDataViewException)
								{
                                    // A move that failed because a step stopped execution restores
                                    // the old row. The stop is cleared so the parked control can
                                    // be re-invoked, then set again without emptying the queue,
                                    // and the prefix returns false.
                                    if (stopExecutionFlag)
                                    {
                                        // In create mode, when the record being left has vanished
                                        // from the data view, the row index shifts back by one.
                                        // Example: old row 4 is restored as row 3.
                                        if (originalMode == ConstInterface.TASK_MODE_CREATE && ctrlRow0 > 0 && !dataView.recExistsById(currRecDataviewId))
                                        {
                                            //map cur rec index to the rec index before insert.
                                            form.restoreOldCurrRow(ctrlRow0 - 1);                                               
                                        }
                                        else
                                        {
                                            form.restoreOldCurrRow(ctrlRow0);                                                
                                        }
                                        form.refreshDisplay(ConstInterface.TASK_REFRESH_FORM);
										setStopExecution(false);

										Control lastParkedCtrl = task.getLastParkedCtrl();

										// without calling the next line, the UI will be blocked ...
										lastParkedCtrl.invoke();
										
										// The second argument false keeps whatever is still queued
										// while re-establishing the stop.
										setStopExecution(true, false);
										
										return false;
									}
									// A failed move without a stop only beeps; the prefix
									// continues on the record that was current before.
									guiManager.beep();
								}
							}
							else
							{
								throw new System.ApplicationException("in EventsManager.commonHandlerBefore(): invalid line number: " + lineInTable);
							}
						}

						if (currRec == null)
						{
							throw new System.ApplicationException("in EventsManager.commonHandlerBefore(): no current record available !");
						}
						
						// The task may end before the record opens; returning false then skips the
						// handlers.
						if (task.evalEndCond(ConstInterface.END_COND_EVAL_BEFORE))
						{
							task.endTask(true, false);
							return false;
						}
						// The current record is redrawn first. Only a task at task level goes on
						// to open the record; one already at record or control level returns false
						// here.
						form.refreshDisplay(ConstInterface.TASK_REFRESH_CURR_REC);
						if (task.getLevel() != ConstInterface.TASK_LEVEL_TASK)
						{
							return false;
						}

						clientManager.writeDevToLog("RECORD PREFIX: " + task.queryTaskPath());

						// saveOriginal keeps the record's data for a later cancel; the force-save
						// flag is cleared first.
						dataView.getCurrRec().setForceSaveOrg(false);
						
						dataView.saveOriginal(); // data saved for cancel operations
                        // Sub-forms are recomputed only when the task reports that its subtasks
                        // need a refresh.
                        if (task.checkRefreshSubTasks())
                          dataView.computeSubForms();
						
						// The record counts as open from here; commonHandlerAfter then adds the
						// second flow entry and notifies slave tasks.
						task.setLevel(ConstInterface.TASK_LEVEL_RECORD);

                        // Flow entry 0 marks the before stage; commonHandlerAfter adds entry 1 for
                        // the after stage.
                        flowMonitor.addTaskFlowRec(EVENT_REC_PREFIX, 0);
						break;
					
					// Closes a record: closes the parked control, may force a delete for property
					// 233, runs verifies and the update confirmation, and leaves the level at
					// task. A true result lets commonHandlerAfter write the record back.
					case EVENT_REC_SUFFIX: 
						bool recCheckSuffix = false;
						bool hasVerify = false;
						bool selectAllowed;

						// Without a current record there is nothing to close.
						if (currRec == null)
						{
							return false;
						}

						// A modified record already marked for deletion in delete mode skips every
						// check below and goes straight to its handlers and commonHandlerAfter.
						if (currRec.modified() && currRec.getMode() == ConstInterface.OP_DELETE && task.getMode() == ConstInterface.TASK_MODE_DELETE)
						{
							return true;
						}
						
						// No record is open at task level, so there is nothing to suffix unless
						// this is the forced-delete path.
						if (task.getLevel() == ConstInterface.TASK_LEVEL_TASK && !evt.inForceDel())
						{
							return false;
						}
													
						// The parked control is closed first with forward direction and the
						// in-suffix flag set, both reset right after. A stop from that control
						// suffix aborts the record suffix.
						if (task.getLevel() == ConstInterface.TASK_LEVEL_CONTROL)
						{
							task.setInRecordSuffix(true); 
							task.setDirection(1); 
                            handleInternalEvent(task.getLastParkedCtrl(), EVENT_CTRL_SUFFIX);
                            task.setDirection(0); // reset value
							task.setInRecordSuffix(false);
							
							if (stopExecutionFlag)
							{
								return false;
							}
						}
						
						// With property 233, a record that is not deleted in a task not in create
						// mode is removed by a forced delete event (code 36). This event is then
						// flagged so commonHandlerAfter does not continue it.
						hasVerify = task.checkProp(233, !REAL_ONLY);
						if (hasVerify && currRec.getMode() != ConstInterface.OP_DELETE && task.getMode() != ConstInterface.TASK_MODE_CREATE)
						{
							if (ctrl == null)
							{
								handleRecSuffixWithForceDel(task.getForm().getCtrl(0));
							}
							else
							{
								handleRecSuffixWithForceDel(ctrl);
							}
							// Marks this event so commonHandlerAfter, seeing rcBefore false with
							// inForceDel, skips the write-back.
							evt.setInForceDel(); // flag that rec suffix cannot continue after operation
							return false;
						}
						
						// Slave tasks close their records first; any of them stopping aborts this
						// suffix.
						task.handleEventOnSlaveTasks(EVENT_REC_SUFFIX);
						if (stopExecutionFlag)
						{
							return false;
						}

						clientManager.writeDevToLog("RECORD SUFFIX: " + task.queryTaskPath());

						// execute verify on current ctrl...
						if (currRec.modified())
						{
							// Verifies run from the event's control to the last tabbed control,
							// and only when the record changed.
							executeVerifyHandlers(task, ctrl, null);
							if (stopExecutionFlag)
							{
								return false;
							}
						}
						// The verify chain restarts from scratch on the next record.
						task.setCurrVerifyCtrl(null);

						// The level becomes task before the checks below, so even the paths that
						// return false leave the record closed.
						task.setLevel(ConstInterface.TASK_LEVEL_TASK);
						recCheckSuffix = task.checkProp(206, !REAL_ONLY);
						selectAllowed = task.checkProp(200, !REAL_ONLY);
						
						// An unchanged record in query mode with neither property 206 nor property
						// 200 needs no further processing.
						if (task.getMode() == ConstInterface.TASK_MODE_QUERY && !recCheckSuffix && !currRec.modified() && !selectAllowed)
						{
							return false;
						}
						// An unchanged record without property 206 continues only when a selection
						// is in progress with property 200, or when it is marked deleted.
						if (!currRec.modified() && !recCheckSuffix)
						{
							if (!selectAllowed || !task.inSelect())
							{
								if (currRec.getMode() == ConstInterface.OP_DELETE)
								{
									break;
								}
								return false;
							}
						}
						
						// A changed record outside delete mode needs updateConfirmed; refusing it
						// sets the stop and returns false.
						if (task.getMode() == ConstInterface.TASK_MODE_DELETE || !currRec.modified() || updateConfirmed(task))
						{
							break;
						}
						return false;
					
					// Enters a control: opens the record if needed, closes the previously focused
					// control, redirects away from controls that cannot be parked, runs pending
					// verifies, then parks on it.
					case EVENT_CTRL_PREFIX:
						if (task.getLevel() == ConstInterface.TASK_LEVEL_TASK)
						{
							handleInternalEvent(task, EVENT_REC_PREFIX);
							if (stopExecutionFlag)
							{
								return false;
							}
						}

						// A control at control level still has focus. If it is another control,
						// its suffix must succeed first. If it is this same control, the prefix is
						// dropped because it is already parked.
						if (lastFocusedCtrl != null && lastFocusedCtrl.getTask().getLevel() == ConstInterface.TASK_LEVEL_CONTROL)
						{
							if (ctrl != lastFocusedCtrl)
							{
							    handleInternalEvent(lastFocusedCtrl, EVENT_CTRL_SUFFIX);
                                if (stopExecutionFlag)
								{
								    // When the move was refused, radio buttons and check boxes go
								    // back to their previous value and are redrawn, so the click
								    // does not stay visible.
								    if (ctrl.getType() == ConstInterface.CTRL_TYPE_RADIO || ctrl.getType() == ConstInterface.CTRL_TYPE_CHECKBOX)
								    {
								        ctrl.resetPrevVal();
                                        ctrl.refreshDisplay();
								    }
									return false;
								}
							}
							else
							{
								return false;
							}
						}

					    // A control that cannot be parked sends the user elsewhere: the first
					    // control, the last focused one, or the next in the row. If all fail, an
					    // exception carries the cannot-park message. The prefix always returns
					    // false here.
					    if (!ctrl.isParkable())
					    {
						    if (lastFocusedCtrl == null) 
						    {
								task.moveToFirstCtrl();
						    }
						    else if (!lastFocusedCtrl.invoke())
							{
								bool bResult = form.moveInRow(ConstInterface.MOVE_DIRECTION_NEXT);
								if (!bResult)
								{
									throw new System.ApplicationException(clientManager.getMessageString(MsgInterface.RT_STR_CRSR_CANT_PARK));
								}
							}
					        
					        return false;
					    }

						Control runtimeVerify = ctrl.getTask().getCurrVerifyCtrl();

						// Controls between the last verified control and this one get their verify
						// handlers run first, walking forward or back by tab order.
						if (runtimeVerify != ctrl) // after changed record executes verify on previous control
						{
							executeVerifyHandlers(ctrl.getTask(), runtimeVerify, ctrl);
							task.setRecordSpinning(false);
							if (stopExecutionFlag)
							{
							    return false;
						    }
						}   
						
						// Parks on the control: control level, entry style, keystroke and
						// user-modified flags cleared, and it becomes the task's last parked
						// control.
						task.setLevel(ConstInterface.TASK_LEVEL_CONTROL);
						ctrl.setStyle(false, false);
						ctrl.setKeyStrokeOn(false);
						ctrl.setModifiedByUser(false); // we enter a control
						task.setLastParkedCtrl(ctrl);
						break;

					// Leaves a control: validates and stores the typed value, runs the control's
					// verify in the right direction when one exists, and records the control as
					// the last verified one.
					case EVENT_CTRL_SUFFIX: 
						// Flow mode is forced to 2 for validation and restored to this value after
						// the verify event.
						int currFlowMode = task.getFlowMode();
						if (ctrl == null)
						{
							return false;
						}
						if (task.getLevel() != ConstInterface.TASK_LEVEL_CONTROL)
						{
							return false;
						}

						// The control's value is read from the GUI and validated with updating on;
						// a bad value stops execution, emptying the queue, and keeps the user on
						// the control.
						string ctrlVal = guiManager.getCtrlVal(ctrl);
						task.setFlowMode(2);
						if (!validCtrlValue(ctrlVal, ctrl, true))
						{
							setStopExecution(true);
							return false;
						}
						guiManager.writeToStatus("");

                        // True when the suffix is part of a record force exit; like the in-suffix
                        // and create-line flags, it suppresses verify unless the record changed.
                        bool isCrForceExit = isHandlingForceExit && (forceExitType == FORCE_EXIT_RECORD_PRE || forceExitType == FORCE_EXIT_RECORD_POST);
						if (ctrl.hasVerifyHandler())
						{
							if ((!task.getInRecordSuffix() && !task.getInCreateLine() && !isCrForceExit) || currRec.modified())
							{									
								// Determine direction of verify
								int currFldId = ctrl.getField().getId();
								// Direction of verify depends on where focus is going next; with
								// no next control the task's direction stays as it was.
								Control nextCtrl = clientManager.getNextParkedCtrl();
								if (nextCtrl != null)
								{
									Field nextFld;
									int nextFldId;
									if (nextCtrl.getTask() == ctrl.getTask())
									{
										nextFld = nextCtrl.getField();
										if (nextFld != null)
										{
											// Within one task field ids decide. Example: leaving
											// field 5 for field 3 gives FLOW_BACK, while field 7
											// gives 1. A next control without a field leaves the
											// direction unchanged.
											nextFldId = nextFld.getId();
											// Set direction of Back if Curr Ctrl ID > Next Ctrl ID
                                            if (currFldId > nextFldId)
                                                task.setDirection(Task.FLOW_BACK);
                                            else
                                                task.setDirection(1);
										}
									}
									else
									{
										// Across tasks the previous-control chain is searched
										// first, then the next-control chain; if the target is
										// found in neither, the direction stays as it was.
										Control currCtrl = ctrl.getPrevCtrl();
										while (currCtrl != nextCtrl && currCtrl != null)
											currCtrl = currCtrl.getPrevCtrl();
										if (currCtrl == nextCtrl)
                                            task.setDirection(Task.FLOW_BACK);
										else
										{
											currCtrl = ctrl.getNextCtrl();
											while (currCtrl != nextCtrl && currCtrl != null)
												currCtrl = currCtrl.getNextCtrl();
											if (currCtrl == nextCtrl)
                                                task.setDirection(1);
										}
									}
								}
								
								// Verify runs as a full internal event. Direction and flow mode
								// are reset right after it, before the stop flag is checked.
								handleInternalEvent(ctrl, EVENT_CTRL_VERIFY);
                                task.setDirection(0);
								task.setFlowMode(currFlowMode);
								if (stopExecution())
								{
									return false;
								}
							}
						}
						
						// This control becomes the start point for the next verify walk, and its
						// style returns to normal.
						task.setCurrVerifyCtrl(ctrl); // current / last changed control
						ctrl.setStyle(true, false);
						break;

					default: 
						break;
				}
			}
			// Also reached by every internal code not handled above and by all non-internal
			// events.
			return true;
		}

		// common handler: the default behaviour of the events, after the handlers were executed
		private void  commonHandler(RunTimeEvent evt)
		{
			// The default behaviour applied after handlers propagate, or called directly by
			// handleInternalEvent for codes below the threshold.
			Task task = evt.getTask();
			Form form = task.getForm();
			Control ctrl = evt.getCtrl();
			bool inStore = true;

			// A stop raised by a handler cancels the built-in behaviour.
			if (stopExecutionFlag)
			{
				return;
			}

			// A user event is replaced by a runtime event built from its user event, and this new
			// event is what gets pushed and switched on.
			if (evt.getType() == ConstInterface.EVENT_TYPE_USER)
			{
				evt = new RunTimeEvent(evt.getUserEvent(), evt);
			}

			try
			{
				pushRtEvent(evt);

				// Immediate internal events get no built-in behaviour here.
				if (evt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && !evt.isImmediate())
				{
					MGData currMGD = task.getMGData();
					CommandsTable serverCmdsTab = currMGD.getServerCmdsTab();
					Command serverCmd = null;
					DataView dataView = task.getDataView();
					Record currRec = dataView.getCurrRec();
					int internalCode = evt.getInternalCode();
					char origMode;

					switch (internalCode)
					{
						// Codes 13 and 14 end the task; whether the exit is reversible comes from
						// the event.
						case 13:
						case 14:
							task.endTask(evt.reversibleExit(), false);
							break;

						// Codes 64 to 73 move within the form's view by row, page or whole table,
						// and codes 9, 10, 61, 68 and 69 move within the field or row. A task
						// without a form ignores them all.
						case 65:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_ROW, ConstInterface.MOVE_DIRECTION_NEXT);
							break;

						case 64:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_ROW, ConstInterface.MOVE_DIRECTION_PREV);
							break;

						case 67:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_PAGE, ConstInterface.MOVE_DIRECTION_NEXT);
							break;

						case 66:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_PAGE, ConstInterface.MOVE_DIRECTION_PREV);
							break;

						case 70:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_PAGE, ConstInterface.MOVE_DIRECTION_BEGIN);
							break;

						case 71:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_PAGE, ConstInterface.MOVE_DIRECTION_END);
							break;

						case 72:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_TABLE, ConstInterface.MOVE_DIRECTION_BEGIN);
							break;

						case 73:
							if (form != null)
								form.moveInView(ConstInterface.MOVE_UNIT_TABLE, ConstInterface.MOVE_DIRECTION_END);
							break;

						case 9:
							if (form != null)
								form.moveInField(ConstInterface.MOVE_DIRECTION_BEGIN);
							break;

						case 10:
							if (form != null)
								form.moveInField(ConstInterface.MOVE_DIRECTION_END);
							break;

						case 68:
							if (form != null)
								form.moveInRow(ConstInterface.MOVE_DIRECTION_BEGIN);
							break;

						case 69:
							if (form != null)
								form.moveInRow(ConstInterface.MOVE_DIRECTION_END);
							break;

						case 61:
							if (form != null)
								form.moveInField(ConstInterface.MOVE_DIRECTION_NEXT);
							break;

						// Codes 63 and 62 move to the next or previous control in the row with
						// flow mode 1 and a matching direction, then reset both to 0. The key
						// handling below maps TAB and Shift+TAB to them.
						case 63:
							if (form != null)
							{
								task.setFlowMode(1);
								task.setDirection(1);
								form.moveInRow(ConstInterface.MOVE_DIRECTION_NEXT);
								task.setFlowMode(0);
								task.setDirection(0);
							}
							break;

						case 62:
							if (form != null)
							{
								task.setFlowMode(1);
								task.setDirection(Task.FLOW_BACK);
								form.moveInRow(ConstInterface.MOVE_DIRECTION_PREV);
								task.setFlowMode(0);
								task.setDirection(0);
							}
							break;

						// Works only in create mode: the form applies ditto, then code 63 moves on
						// to the next control.
						case 77:
							if (task.getMode() != ConstInterface.TASK_MODE_CREATE)
							{
								break;
							}
							if (form != null)
							{
								form.ditto();
							}
							handleInternalEvent(task, 63);
							break;

						// The control's help value, or the form's when the control has none, must
						// be an integer string, because int.Parse turns it into the help item
						// index.
						case 156: // help
						    string helpNum = getHelpUrl(ctrl);
						    if (helpNum == null)
						    {
						        break;
						    }
						    string helpPgm = task.getHelpItem(int.Parse(helpNum));
						    guiManager.showHelp(helpPgm);
						    break;

						case 36: // delete the current record
							// Only a task in modify mode with a main table can delete; otherwise
							// the method returns before anything else.
							if (task.getMode() != ConstInterface.TASK_MODE_MODIFY || !dataView.hasMainTable())
							{
								return;
							}

							// A forced delete skips both the property 203 permission and the
							// confirmation.
							bool forceDel = evt.inForceDel();
							if (!task.checkProp(203, REAL_ONLY) && !forceDel)
							{
							    break;
							}
							
							// The parked control is closed first, so a bad value in it blocks the
							// delete.
							Control currentlyParked = task.getLastParkedCtrl();
							handleInternalEvent(currentlyParked, EVENT_CTRL_SUFFIX);
							if (stopExecution())
							{
								break;
							}
							if (!forceDel)
							{
								// A refused confirmation re-enters the control and returns without
								// touching the record.
								if (task.mustConfirmInDeleteMode() || task.checkProp(204, !REAL_ONLY))
								{
									bool bResult = guiManager.confirm(MsgInterface.CONFIRM_STR_DELETE);
									guiManager.setMagicEvent(true);
									if (!bResult)
									{
										handleInternalEvent(currentlyParked, EVENT_CTRL_PREFIX);
										return;
									}
								}
							}
							
							// The record is marked deleted before its suffix runs, so the suffix
							// sees the delete. A record that was still an insert is kept from
							// being sent to the server.
							char currRecMode = currRec.getMode();
							currRec.clearMode();
							currRec.setMode(ConstInterface.OP_DELETE); // before task suffix so modes in records are updated 
							if (currRecMode == ConstInterface.OP_INSERT)
							{
								currRec.setSendToServer(false);
							}

							// A changed record is first closed in modify mode. If that is stopped,
							// the original mode is restored, the record is sent again, the record
							// is reopened with the stop cleared, and the stop is then reasserted
							// without emptying the queue.
							if (currRec.modified())
							{
								task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
								handleInternalEvent(task, EVENT_REC_SUFFIX);
								if (stopExecutionFlag)
								{
									if (!currRec.sendToServer())
									{
										dataView.addCurrToModified();
										currRec.setSendToServer(true);
									}
									currRec.clearMode();
									currRec.setMode(currRecMode);
									
									setStopExecution(false);
									handleInternalEvent(task, EVENT_REC_PREFIX);
									setStopExecution(true, false);
									return;
								}
							}
							
							// A second suffix runs in delete mode. It recovers the same way when
							// stopped, and also puts property 197 back to modify mode.
							task.setProp(197, ConstInterface.TASK_MODE_DELETE);
							handleInternalEvent(task, EVENT_REC_SUFFIX);
							if (stopExecutionFlag)
							{
								if (!currRec.sendToServer())
								{
									dataView.addCurrToModified();
									currRec.setSendToServer(true);
								}
								currRec.clearMode();
								currRec.setMode(currRecMode);
								
								setStopExecution(false);
								task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
								handleInternalEvent(task, EVENT_REC_PREFIX);
								setStopExecution(true, false);
								return;
							}
							
							// A record that was an insert gets its insert mode back before
							// removal.
							if (currRecMode == ConstInterface.OP_INSERT)
							{
								currRec.clearMode();
								currRec.setMode(currRecMode);
							}

							// The suffixes may have moved the current record. The deleted record
							// is made current for delCurrRec and the previous one restored
							// afterwards. When one record remains, property 197 is set to create
							// mode.
							Record tmpRec = dataView.getCurrRec();
							try
							{
								if (currRec != tmpRec)
								{
									dataView.setCurrRec(currRec.getId(), false);
								}
								delCurrRec(task, forceDel);
							}
							finally
							{
								if (currRec != tmpRec)
								{
									dataView.setCurrRec(tmpRec.getId(), false);
									if (dataView.getSize() == 1)
									{
										task.setProp(197, ConstInterface.TASK_MODE_CREATE);
									}
								}
							}
							break;

						// Guarded against re-entry by the create-line flag, which the finally
						// clears even when a step returns early or throws.
						case 37: // create line
						    if (task.isAborting() || !dataView.hasMainTable() || task.getInCreateLine())
						    {
						        return;
						    }
						    task.setInCreateLine(true);
						    try
						    {
			                    // Creating needs a task outside query mode with property 202. A
			                    // task that started in modify mode also needs the environment to
			                    // allow creating in modify mode.
			                    if (task.getMode() != ConstInterface.TASK_MODE_QUERY && task.checkProp(202, REAL_ONLY))
							    {
							        if (task.getOriginalTaskMode() != ConstInterface.TASK_MODE_MODIFY || clientManager.getEnvironment().allowCreateInModifyMode(task.getCompIdx()))
							        {
								        // The parked control is closed first with forward
								        // direction, so its validation can block the new line.
								        if (task.getLevel() == ConstInterface.TASK_LEVEL_CONTROL) // suffix for validations
								        {
										    task.setDirection(1);
										    handleInternalEvent(task.getLastParkedCtrl(), EVENT_CTRL_SUFFIX);
										    task.setDirection(0);
										    if (stopExecution())
									        {
									            return;
									        }
								        }
								        
								        // In create mode on an untouched record, property 206
								        // closes that record and goes on. Without it no line is
								        // added, and the control is re-entered when a record is
								        // open.
								        if (task.getMode() == ConstInterface.TASK_MODE_CREATE && currRec != null && !currRec.modified())
								        {
							                if (task.checkProp(206, !REAL_ONLY))
							                {
							                    inStore = false;
							                    handleInternalEvent(task, EVENT_REC_SUFFIX);
							                    if (stopExecution())
										        {
										            return;
										        }
							                }
							                else
							                {
							                    if (task.getLevel() == ConstInterface.TASK_LEVEL_RECORD)
							                    {
							                        handleInternalEvent(task.getLastParkedCtrl(), EVENT_CTRL_PREFIX);
							                    }
							                    return;
							                }
								        }
								        
								        // An open record is closed before adding; inStore stays
								        // true only when no record suffix ran on this path, and it
								        // is passed to addRec.
								        if (task.getLevel() == ConstInterface.TASK_LEVEL_RECORD) // record already was stored
								        {
								            inStore = false;
								            handleInternalEvent(task, EVENT_REC_SUFFIX);
									        if (stopExecution())
									        {
										        return;
									        }
								        }
								        
								        if (form!=null) // supporting needs of task w/o form
								        {
								            form.addRec(inStore);
								        }
								        // The new record is opened and, unless stopped, the cursor
								        // moves to the start of the row.
								        if (!stopExecution())
								        {
								            handleInternalEvent(task, EVENT_REC_PREFIX);
		                    			    if(!stopExecution() && form!=null)form.moveInRow(ConstInterface.MOVE_DIRECTION_BEGIN);
								        }
							        }
						        }
						    }
						    finally
						    {
						        task.setInCreateLine(false);
						    }
						    break;

						case 33: // cancel
							origMode = task.getMode();
							// Query mode and a record already marked updated have nothing to
							// cancel.
							if (origMode == ConstInterface.TASK_MODE_QUERY || currRec.updated())
							{
								break;
							}
							// Property 205 asks for confirmation; on either answer the GUI is told
							// the event came from the runtime.
							if (task.checkProp(205, !REAL_ONLY))
							{
								if (!guiManager.confirm(MsgInterface.CONFIRM_STR_CANCEL))
								{
									guiManager.setMagicEvent(true);
									break;
								}
								guiManager.setMagicEvent(true);
							}
							
							// A failed record transaction is reported to the server through
							// internal event 387 before the edit is undone.
							if (task.transactionFailed(ConstInterface.TRANS_RECORD_PREFIX))
							{
								handleInternalEvent(ctrl, 387);
							}

							ctrl.setStyle(true, false);

							if (form != null)
							{
								// The data view gets its previous-record state back. In create
								// mode no record is passed, otherwise a replica of the current
								// record is. The form then discards edits and the level returns to
								// task.
								if (origMode == ConstInterface.TASK_MODE_CREATE)
								{
									dataView.setPrevCurrRec();
								}
								else
								{
									dataView.setPrevCurrRec(dataView.getCurrRec().replicate());
								}
								
								task.getLastParkedCtrl().resetPrevVal();
								form.cancelEdit();
								task.setLevel(ConstInterface.TASK_LEVEL_TASK);
							}
							
							// A quit, raised through code 393, stops here; the caller then raises
							// code 14 to end the task.
							if (evt.isQuit())
							{
								break;
							}
							// Otherwise the record is reopened, the verify chain is reset, and the
							// cursor goes to the first control.
							handleInternalEvent(task, EVENT_REC_PREFIX);
							
							task.setCurrVerifyCtrl(null);
							task.moveToFirstCtrl();
							break;

						// Code 31 needs property 202. The record is closed, the event is sent to
						// the server, and the cursor returns to the first control.
						case 31:
							if (!task.checkProp(202, REAL_ONLY))
							{
								break;
							}
							handleInternalEvent(task, EVENT_REC_SUFFIX);
							if (stopExecution())
							{
								break;
							}

							serverCmd = Command.createEventCommand(task.getTaskId(), 31, clientManager);
							serverCmdsTab.addCmd(serverCmd);
							server.callAppServer(false);
							task.moveToFirstCtrl();
							break;

						// Code 32 closes the record, then sets property 197 to query mode. A task
						// that did not start in create mode recomputes and reopens the current
						// record. One that did is refreshed through code 295 and ends in query or
						// create mode depending on what data came back.
						case 32: 
							origMode = task.getOriginalTaskMode();

							handleInternalEvent(task, EVENT_REC_SUFFIX); 
							if (stopExecution())
							{
								break;
							}
							
							task.setProp(197, ConstInterface.TASK_MODE_QUERY); 
							if (origMode != ConstInterface.TASK_MODE_CREATE)
							{
								dataView.currRecCompute(REAL_ONLY);
								
								handleInternalEvent(task, EVENT_REC_PREFIX);
								
								ctrl.invoke();
								form.refreshDisplay(ConstInterface.TASK_REFRESH_CURR_REC); 
							}
							else
							{
								// After the refresh, an empty data view or a current record still
								// in insert mode keeps the task in create mode.
								handleInternalEvent(task, 295);
								
								if (!dataView.isEmpty() && dataView.getCurrRec().getMode() != ConstInterface.OP_INSERT)
								{
									task.setProp(197, ConstInterface.TASK_MODE_QUERY);
								}
								else
								{
									task.setProp(197, ConstInterface.TASK_MODE_CREATE);
								}

								form.refreshDisplay(ConstInterface.TASK_REFRESH_CURR_REC);
							}
							// The original mode is updated last, so the next switch compares
							// against query mode.
							task.setOriginalTaskMode(ConstInterface.TASK_MODE_QUERY);
							break;

						// Code 30 follows the same steps as code 32 but for modify mode. It is
						// allowed only with property 201 and does not redraw the record after
						// re-invoking the control.
						case 30:
							if (!task.checkProp(201, REAL_ONLY))
							{
								break;
							}

							origMode = task.getOriginalTaskMode();

							handleInternalEvent(task, EVENT_REC_SUFFIX);
							if (stopExecution())
							{
								break;
							}
							
							task.setProp(197, ConstInterface.TASK_MODE_MODIFY);

							if (origMode != ConstInterface.TASK_MODE_CREATE)
							{
								dataView.currRecCompute(REAL_ONLY);
								
								handleInternalEvent(task, EVENT_REC_PREFIX);
								
								ctrl.invoke();
							}
							else
							{
								handleInternalEvent(task, 295);
								
								if (!dataView.isEmpty() && dataView.getCurrRec().getMode() != ConstInterface.OP_INSERT)
								{
									task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
								}
								else
								{
									task.setProp(197, ConstInterface.TASK_MODE_CREATE);
								}

								form.refreshDisplay(ConstInterface.TASK_REFRESH_CURR_REC);
							}
							task.setOriginalTaskMode(ConstInterface.TASK_MODE_MODIFY);
							break;

						// Code 42 needs property 200. The record is closed with the in-select flag
						// set, and the flag is cleared even if that throws. Unless stopped, code
						// 14 then ends the task.
						case 42: 
							if (!task.checkProp(200, !REAL_ONLY))
							{
								break;
							}
							try
							{
								task.setInSelect(true); // set task to select mode
								handleInternalEvent(task, EVENT_REC_SUFFIX);
							}
							finally
							{
								task.setInSelect(false);
							}

							if (stopExecutionFlag)
							{
								break;
							}

							handleInternalEvent(task, 14);
							break;

						// Code 34 sends the control's selection request; this is also what the
						// PROMPT select mode raises from selectProg.
						case 34: 
							selectProg(ctrl, false);
							break;

						// The in-refresh flag is on while these refresh codes run and is cleared
						// at 1467.
						case 293:
						case 294:
						case 295:
						    task.setInRefreshRecords(true);
						    
							// Code 295 in create mode without property 201 ends the task through
							// code 14 instead of refreshing.
							if (internalCode == 295 && task.getMode() == ConstInterface.TASK_MODE_CREATE && !task.checkProp(201, REAL_ONLY))
							{
								handleInternalEvent(task, 14);
							}
							else
							{
								handleInternalEvent(task, EVENT_REC_SUFFIX);
								
								if (!stopExecution())
								{
									// for screen refresh command we do not need to send the record since the refresh starts from the
									// the directed record
									if (internalCode != 294)
									{
									    // Codes 293 and 295 send either a plain event command or a
									    // real refresh command carrying the event, chosen by its
									    // refresh type.
									    if (!evt.getRefreshType())
									    {
									        serverCmd = Command.createEventCommand(task.getTaskId(), internalCode, clientManager);
									    }
									    else
									    {
									        serverCmd = Command.createRealRefreshCommand(task.getTaskId(), internalCode, clientManager, evt);
									    }
									}
									else
									{
										// Code 294 sends the record to start from. That is 0 with
										// no form, the current record in screen mode, or the top
										// visible record in table mode.
										int recordId;
										if (task.getForm() == null)
										{
											recordId = 0;
										}                                                                                  
										else if (task.getForm().isScreenMode())
										{
											recordId = task.getDataView().getCurrRec().getId();
										}
										else
										{
											recordId = task.getDataView().getRecByIdx(task.getDataView().getTopRecIdx()).getId();
										}
										serverCmd = Command.createScreenRefreshCommand(task.getTaskId(), internalCode, recordId, clientManager);
									}
									
									serverCmdsTab.addCmd(serverCmd);
									// The task cache is cleared for every refresh except 294
									// before calling the server.
									if (internalCode != 294)
									    task.getTaskCache().clearCache();
									server.callAppServer(false);
									
									// After a 295 refresh a table form scrolls back to the top and
									// row 0.
									if (internalCode == 295 && !form.isScreenMode())
									{
										dataView.setTopRecIdx(0);
										form.restoreOldCurrRow(0);
									}

									// After a 293 refresh outside query mode, and not after a
									// retry, create mode becomes modify, the current record is
									// marked old, and the current record is recomputed.
									if (internalCode == 293 && task.getMode() != ConstInterface.TASK_MODE_QUERY && !task.getAfterRetry())
									{
										if (task.getMode() == ConstInterface.TASK_MODE_CREATE)
										{
											task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
											task.getDataView().getCurrRec().setOldRec();
										}
										
										dataView.currRecCompute(REAL_ONLY);
									}
									// The refreshed record is reopened and, unless stopped, the
									// cursor moves to the start of the row via code 68.
									handleInternalEvent(task, EVENT_REC_PREFIX);
                                    if (!stopExecution())
									    handleInternalEvent(task, 68);
								}
							}
						    task.setInRefreshRecords(false);
							break;

						// The command is raised on behalf of the first task of MG data 0, not the
						// event's own task.
						case 24: // shutdown
						    serverCmd = Command.createEventCommand(clientManager.getMgDataTab().getMGData(0).getFirstTask().getTaskId(), 340, clientManager);
						    serverCmdsTab.addCmd(serverCmd);
						    server.callAppServer(false);
							break;

						// Only a field that allows nulls is reset; it gets its default value with
						// the null flag set, then code 63 moves on.
						case 209: 
							if (currField == null || !currField.nullAllowed())
							{
								break;
							}
							currField.setValueAndStartRcmp(currField.getMagicDefaultValue(), true, true, true);
							handleInternalEvent(task, 63);
							break;

						// Redraws the event control's field, if it has one.
						case 180:
						    if (ctrl != null)
						    {
						        Field ctrlField = ctrl.getField();
						        if (ctrlField != null)
						            ctrlField.updateDisplay();
						    }
							break;

						case 304:
							break;

						// Handled again through handleInternalEvent, which turns 393 into a cancel
						// with the quit flag followed by code 14.
						case 393:
							handleInternalEvent(task, 393);
							break;

						// Codes 420 and 387 just send the event to the server for the current
						// task.
						case 420:
							serverCmd = Command.createEventCommand(task.getTaskId(), internalCode, clientManager);
							serverCmdsTab.addCmd(serverCmd);
							server.callAppServer(false);
							break;

						case 387:
							serverCmd = Command.createEventCommand(task.getTaskId(), 387, clientManager);
							serverCmdsTab.addCmd(serverCmd);
							server.callAppServer(false);
							break;

						default: 
							break;
					}
				}
				else if (evt.getType() == ConstInterface.EVENT_TYPE_SYSTEM)
				{
					ctrl.isRepeatable();
					// Property 71 on the control stops the up and down arrows from being turned
					// into row moves.
					bool bAllowRepeat = ctrl.checkProp(71, !REAL_ONLY);
					// Table forms map arrows and paging to view moves, while screen forms map them
					// to control moves.
					bool isTableForm = !form.isScreenMode();
					
					KeyboardItem keyPressed = evt.getKbdItm();
					int eventCode = keyPressed.getKeyCode();
					char modifier = keyPressed.getModifier();
					
					// A copy of the key event is turned into an internal event below, or set to
					// null when the key has no mapping.
					RunTimeEvent newEvt = new RunTimeEvent(evt, evt);
					
					switch (eventCode)
					{
						// With no modifier and outside text areas, Down gives code 65 in table
						// forms and 63 otherwise; Up gives 64 or 62. Other cases leave the key
						// unmapped.
						case ConstInterface.KEY_DOWN: /* down arrow */
							if (modifier == ConstInterface.MODIFIER_NONE && !bAllowRepeat && !ctrl.isTextArea())
							{
								if (isTableForm)
									newEvt.setInternal(65);
								else
									newEvt.setInternal(63);
							}
							else
							{
								newEvt = null;
							}
							break;
						
						case ConstInterface.KEY_UP: /* up arrow */
							if (modifier == ConstInterface.MODIFIER_NONE && !bAllowRepeat && !ctrl.isTextArea())
							{
								if (isTableForm)
									newEvt.setInternal(64);
								else
									newEvt.setInternal(62);
							}
							else
							{
								newEvt = null;
							}
							break;
						
						// Page Down gives 67 in table forms and 65 in screen forms; Page Up gives
						// 66 or 64. Both need no modifier and no text area.
						case ConstInterface.KEY_PG_DOWN: /* page down */
							if (modifier == ConstInterface.MODIFIER_NONE && !ctrl.isTextArea())
							{
								if (isTableForm)
									newEvt.setInternal(67);
								else
									newEvt.setInternal(65);
							}
							else
							{
								newEvt = null;
							}
							break;
						
						case ConstInterface.KEY_PG_UP: /* page up */
							if (modifier == ConstInterface.MODIFIER_NONE && !ctrl.isTextArea())
							{
								if (isTableForm)
									newEvt.setInternal(66);
								else
									newEvt.setInternal(64);
							}
							else
							{
								newEvt = null;
							}
							break;
						
						// Ctrl+Home and Ctrl+End outside text areas jump to the first or last row
						// of the table through codes 72 and 73.
						case ConstInterface.KEY_HOME: /* home */
							if (modifier == ConstInterface.MODIFIER_CTRL && !ctrl.isTextArea())
								newEvt.setInternal(72);
							else
								newEvt = null;
							break;
						
						case ConstInterface.KEY_END: /* end */
							if (modifier == ConstInterface.MODIFIER_CTRL && !ctrl.isTextArea())
								newEvt.setInternal(73);
							else
								newEvt = null;
							break;

						// Alt+Right and Alt+Left move to the end or start of the row through codes
						// 69 and 68.
						case ConstInterface.KEY_RIGHT: /* right arrow */
							if (modifier == ConstInterface.MODIFIER_ALT)
								newEvt.setInternal(69);
							else
								newEvt = null;
							break;
						
						case ConstInterface.KEY_LEFT: /* left arrow */
							if (modifier == ConstInterface.MODIFIER_ALT)
								newEvt.setInternal(68);
							else
								newEvt = null;
							break;

						// Tab maps to code 63 and Shift+Tab to 62, whatever the control type.
						case ConstInterface.KEY_TAB: /* tab */
							if (modifier == ConstInterface.MODIFIER_SHIFT)
								newEvt.setInternal(62);
							else
								newEvt.setInternal(63);
							break;
							
						// Enter selects through code 42 only when the task has property 200.
						case ConstInterface.KEY_RETURN: /* enter */
							if (task.checkProp(200, !REAL_ONLY))
								newEvt.setInternal(42);
							else
								newEvt = null;
							break;

						// Other keys on an editable control mark it user-modified. Without a
						// modifier, and outside F1 to F12, Delete, Insert, Backspace, Escape and
						// Caps Lock, they also set the keystroke flag, except on buttons and
						// hypertext controls.
						default: 
							if (!ctrl.getCurrReadOnly())                    
							{
							    // function keys F1..F12 are not sent
							    if (eventCode < ConstInterface.KEY_F1 || eventCode > ConstInterface.KEY_F12)
							    {
							        // delete, insert, backspace, escape and caps lock are not reported
							        if (eventCode != ConstInterface.KEY_DELETE && eventCode != ConstInterface.KEY_INSERT && eventCode != ConstInterface.KEY_BACK && eventCode != ConstInterface.KEY_ESC && eventCode != ConstInterface.KEY_CAPS_LOCK && modifier == ConstInterface.MODIFIER_NONE)
							        {
							            if (ctrl.getField() != null && ctrl.getField().getType() == ConstInterface.DATA_TYPE_NUMERIC)
								        {
                                            // period or numpad decimal
                                            if (eventCode == ConstInterface.KEY_POINT1 || eventCode == ConstInterface.KEY_POINT2)
									        {
										        // In numeric fields the period keys are replaced
										        // with the environment's decimal character when
										        // point change is on and that character is not a
										        // period.
										        if (clientManager.getEnvironment().getChangePoint() &&
											        (clientManager.getEnvironment().getDecimal() != '.'))
										        {
                                                    guiManager.changeKeyPressed(ctrl.getTask().getMGData().getId(), ctrl.getHtmlId(), char.ToString(clientManager.getEnvironment().getDecimal()));
										        }
									        }
								        }
							            if (ctrl.getType() != ConstInterface.CTRL_TYPE_BUTTON && ctrl.getType() != ConstInterface.CTRL_TYPE_HYPERTEXT)
							            {
								            ctrl.setKeyStrokeOn(true);
							            }
							        }
							    }
							    ctrl.setModifiedByUser(true);
							}
							newEvt = null;
							break;
					}
					
					// A mapped key is handled at once, nested inside this event, rather than
					// queued.
					if (newEvt != null)
					{
					    guiManager.setMagicEvent(true);
					    newEvt.setArgList(null);
						handleEvent(newEvt); // do not put event in queue
					}
				}
			}
			finally
			{
				popRtEvent(); // pop event from all events level
			}
		}
		
		// common handler after path: save original, etc. - after any propagation
		private void  commonHandlerAfter(RunTimeEvent evt, bool rcBefore)
		{
			Task task = evt.getTask();
			// After a stop, only record and control suffix events continue, because they must
			// restore the state the stop left behind.
			if (stopExecutionFlag && evt.getInternalCode() != EVENT_REC_SUFFIX && evt.getInternalCode() != EVENT_CTRL_SUFFIX)
			{
				return;
			}
			
			if (evt.getType() == ConstInterface.EVENT_TYPE_INTERNAL)
			{
				Form form;
				DataView dataView = task.getDataView();
				Record currRec = dataView.getCurrRec();
				Control ctrl = evt.getCtrl();
				
				bool recModified;
				bool recDeleted;
				bool recCreated;
				bool recPrecheck;
				bool singleSelect;
				bool rcdSaveOrg = true;

				switch (evt.getInternalCode())
				{
					// Record prefix finishes only when its before-stage succeeded: the second flow
					// entry is added and slave tasks open their records.
					case EVENT_REC_PREFIX:   
						if (!rcBefore)
						{
							break;
						}

                        flowMonitor.addTaskFlowRec(EVENT_REC_PREFIX, 1);
						
						task.handleEventOnSlaveTasks(EVENT_REC_PREFIX);
						break;
					
					// The first-record-cycle flag is cleared on every record suffix, including the
					// paths that break early below.
					case EVENT_REC_SUFFIX: 
						task.isFirstRecordCycle(false);
					
						// The prevent flag is one-shot: it skips this suffix and is cleared.
						if (task.getPreventRecordSuffix())
						{
							task.setPreventRecordSuffix(false);
							break;
						}
						// A suffix that handed off to the forced delete does nothing more here.
						if (!rcBefore && evt.inForceDel())
						{
							break;
						}
					
						// A stopped suffix drops a pending delete mark and re-enters the parked
						// control with the stop cleared, then reasserts it without emptying the
						// queue. A sub-form task with no parked control skips the re-entry.
						if (stopExecutionFlag)
						{
							if (currRec != null && currRec.getMode() == ConstInterface.OP_DELETE)
							{
								currRec.clearMode();
							}
							setStopExecution(false);
							Control lastParkedCtrl = task.getLastParkedCtrl();
							if (null != lastParkedCtrl || !task.isSubForm())
							{
								handleInternalEvent(lastParkedCtrl, EVENT_CTRL_PREFIX);
							}
							setStopExecution(true, false);
							break;
						}

						if (currRec == null)
							break;

						// Record state is captured before the flags are reset further down.
						recModified = currRec.modified();
						recDeleted = currRec.getMode() == ConstInterface.OP_DELETE;
						recCreated = currRec.isNewRec();
						recPrecheck = task.checkProp(206, !REAL_ONLY);
						task.checkProp(233, !REAL_ONLY);
						singleSelect = task.checkProp(200, !REAL_ONLY);
						
						// A record is written back when it is deleted in delete mode, or not
						// deleted and either changed or under property 206. It gets update mode
						// and joins the modified list.
						if ((recDeleted && task.getMode() == ConstInterface.TASK_MODE_DELETE) || (!recDeleted && (recModified || recPrecheck)))
						{
							currRec.setMode(ConstInterface.OP_UPDATE);
							dataView.addCurrToModified();
							// A real change in query mode is undone with a status message and a
							// beep when the environment does not allow updates in query mode.
							if (recModified && (task.getMode() == ConstInterface.TASK_MODE_QUERY) && currRec.realModified() && (!clientManager.getEnvironment().allowUpdateInQueryMode(task.getCompIdx())))
							{
								dataView.cancelEdit(true, false);
								guiManager.writeToStatus(clientManager.getMessageString(MsgInterface.RT_STR_UPDATE_IN_QUERY));
								guiManager.beep();
								ctrl.getForm().refreshDisplay(ConstInterface.TASK_REFRESH_CURR_REC);
							}
						}

						// A deleted record outside delete mode skips commit and cleanup.
						if (!recDeleted || task.getMode() == ConstInterface.TASK_MODE_DELETE)
						{
							// A record not in the modified table loses its flag history before the
							// commit.
							if (!dataView.recInModifiedTab(currRec.getId()))
							{
								currRec.clearFlagsHistory();
							}

							// The commit may fail or abort the task, and the three branches below
							// handle each outcome.
							task.checkAndCommit(evt.reversibleExit(), ConstInterface.TRANS_RECORD_PREFIX);
					
							// On a failed transaction, slave tasks reopen their records with the
							// stop cleared, and the stop is then set again without emptying the
							// queue.
							if (task.transactionFailed(ConstInterface.TRANS_RECORD_PREFIX))
							{
								try
								{
									setStopExecution(false);
									task.handleEventOnSlaveTasks(EVENT_REC_PREFIX);
								}
								finally
								{
									setStopExecution(true, false);
								}
							}
							else if (task.isAborting())
							{
								// An aborting task stops execution, which also empties the queue.
								setStopExecution(true);
							}
							else
							{
							    // After a successful commit a changed record is marked for late
							    // compute, the level goes back to task unless stopped, and the
							    // updated and modified flags are reset.
							    if (recModified)
							    {
							        currRec.setLateCompute(true);
							    }
							    if (!stopExecutionFlag)
							    {
								    task.setLevel(ConstInterface.TASK_LEVEL_TASK);
							    }
								currRec.resetUpdated();
							    currRec.resetModified();
							    // An untouched record outside a select is either dropped or
							    // restored. A new record not being refreshed is discarded, and
							    // later resetting of previous-record state is skipped via
							    // rcdSaveOrg.
							    if (!recModified && !recPrecheck && (!singleSelect || !task.inSelect()))
							    {
							        if (recCreated && !task.IsInRefreshRecords())
							        {
							            dataView.setPrevCurrRec();
							            rcdSaveOrg = false;
							            currRec.setNewRec();
							            task.getForm().cancelEdit();
							        }
									else if (!currRec.getForceSaveOrg())
									{
										// An existing untouched record has its edits cancelled
										// unless it is flagged to force saving its original, in
										// which case the original is saved again.
										dataView.cancelEdit(true, true);
									}
									else
									{
										dataView.saveOriginal();
									}
							    }
							    else
							    {
							        dataView.saveOriginal(); // data saved for cancel operation     
							    }
							}
						}

						// The task ends after the record is closed when no transaction failed, the
						// task is not aborting, and the end condition evaluated after the record
						// holds.
						if (!task.transactionFailed(ConstInterface.TRANS_RECORD_PREFIX) && !task.isAborting() && task.evalEndCond(ConstInterface.END_COND_EVAL_AFTER))
						{
							task.endTask(true, false);
						}
						
						// rcdSaveOrg is false only when a new record was discarded above, which
						// already reset the previous-record state.
						if (!rcdSaveOrg)
						{
							break;
						}
						dataView.setPrevCurrRec(); // reset prev rec when done with rec suffix
						break;
					
					// Finishing a control prefix: prompt refresh, cursor to the end of the field,
					// selection, and the return-to control are set.
					case EVENT_CTRL_PREFIX: 
						if (!rcBefore)
						{
							break;
						}
						
						ctrl.refreshPrompt();
						
						form = ctrl.getForm();
						form.moveInField(ConstInterface.MOVE_DIRECTION_END);
						guiManager.setSelect(ctrl);
						clientManager.setReturnToCtrl(ctrl);
						
						task.setFlowMode(0);
						// With the prompt flag set, selectProg raises the selection right away
						// only for the PROMPT select mode.
						selectProg(ctrl, true);
						break;
					
					// Finishing a successful control suffix: the pending next control is
					// forgotten, the field is redrawn and unselected, and the level drops to
					// record.
					case EVENT_CTRL_SUFFIX: 
						if (!rcBefore)
						{
							break;
						}
						
						if (stopExecution())
						{
							break;
						}
						clientManager.setNextParkedCtrl(null);

						Field ctrlFld = ctrl.getField();
						if (ctrlFld != null)
						{
							ctrlFld.updateDisplay();
						}
						guiManager.setUnselect(ctrl);

						task.setLevel(ConstInterface.TASK_LEVEL_RECORD);
						
						// The end condition evaluated immediately is checked after each control is
						// left and may end the task.
						if (!task.evalEndCond(ConstInterface.END_COND_EVAL_IMMIDIATE))
						{
							break;
						}
						task.endTask(true, false);
						break;

					// Code 1002 leaves the task at no level after its handlers.
					case 1002:
						task.setLevel(ConstInterface.TASK_LEVEL_NONE);
						break;

					default: 
						break;
				}
			}
		}
		
		/// <summary>
		/// Unlike handleInternalEvent, every code here goes through the full handleEvent pipeline,
		/// on the task's last parked control.
		/// </summary>
		protected internal virtual void  handleNonReversibleEvent(Task task, int eventCode)
		{
			RunTimeEvent evt;
			// Only codes 14 and 13 mark the manager as being in a non-reversible exit while the
			// event is handled.
			bool isLastTMabort = eventCode == 14 || eventCode == 13;
			
			evt = new RunTimeEvent(task);
			evt.setInternal(eventCode);
			if (isLastTMabort)
				isNonReversibleExit = true;
			
			try
			{
				evt.setNonReversibleExit();
				evt.setCtrl(task.getLastParkedCtrl());
				evt.setArgList(null);
				handleEvent(evt);
			}
			finally
			{
				if (isLastTMabort)
					isNonReversibleExit = false;
			}
		}
		
		/// <summary>
		/// When the task has a parked control the event is raised on that control instead, so it
		/// carries the control.
		/// </summary>
		protected internal virtual void  handleInternalEvent(Task task, int eventCode)
		{
			Control ctrl = task.getLastParkedCtrl();
			if (ctrl != null)
			{
				handleInternalEvent(ctrl, eventCode);
				return ;
			}
			
			RunTimeEvent evt = new RunTimeEvent(task);
			evt.setCtrl(null);
			evt.setArgList(null);
			evt.setInternal(eventCode);
			// Code 393 is turned into a cancel flagged as quit, handled in full, and followed by
			// code 14, which ends the task.
			if (eventCode == 393)
			{
				evt.setInternal(33);
				evt.setQuit(true);
				handleEvent(evt);
				handleInternalEvent(task, 14);
				return ;
			}

			// Codes at or above the threshold need the before and after stages, so they go through
			// handleEvent; lower codes get only the built-in behaviour of commonHandler.
			if (eventCode >= FORCE_EVENTS_THRESHOLD)
			{
				handleEvent(evt);
				return ;
			}
			commonHandler(evt);
		}

		/// <summary>
		/// Same routing as the task overload, but the event is built from the control and always
		/// carries it.
		/// </summary>
		protected internal virtual void  handleInternalEvent(Control ctrl, int eventCode)
		{
			RunTimeEvent evt = new RunTimeEvent(ctrl, clientManager);
			evt.setArgList(null);

			if (eventCode == 393)
			{
				evt.setInternal(33);
				evt.setQuit(true);
				handleEvent(evt);
				handleInternalEvent(ctrl, 14);
				return ;
			}

			evt.setInternal(eventCode);

			// Code 295 raised this way is marked as not a real refresh, so commonHandler sends a
			// plain event command for it.
			if (eventCode == 295)
			{
				evt.setIsRealRefresh(false);
			}

			if (eventCode >= FORCE_EVENTS_THRESHOLD)
			{
				handleEvent(evt);
				return ;
			}
			commonHandler(evt);
		}

		/// <summary>
		/// Goes through handleEvent, so user handlers for code 36 run, and commonHandler then
		/// deletes without the permission check or confirmation.
		/// </summary>
		private void  handleRecSuffixWithForceDel(Control ctrl)
		{
			RunTimeEvent evt = new RunTimeEvent(ctrl, clientManager);
			evt.setInternal(36);
			evt.setInForceDel();
			evt.setArgList(null);
			handleEvent(evt);
		}

		// returns the field of the task where event occurred
		protected internal virtual Field getCurrField()
		{
			return currField;
		}
		
		// returns currCrtl of task where event occurred
		protected internal virtual Control getCurrCtrl()
		{
			return currCtrl;
		}

		// returns the task where event occurred
		protected internal virtual Task getCurrTask()
		{
			// The task comes from the current field, so an event on a control without a field
			// reports no task.
			if (currField == null)
				return null;
			return currField.getTask();
		}
		
		protected internal virtual bool stopExecution()
		{
			return stopExecutionFlag;
		}

		/// <summary>
		/// The one-argument form always empties the queue when stopping.
		/// </summary>
		protected internal void setStopExecution(bool bStop)
		{
			setStopExecution(bStop, true);
		}

		/// <summary>
		/// Clearing never touches the queue. Stopping with clearEventsQueue false re-raises a stop
		/// without dropping events added since, which recovery paths use after a temporary clear.
		/// </summary>
		protected internal void setStopExecution(bool bStop, bool clearEventsQueue)
		{
			if (bStop)
			{
				if (clearEventsQueue)
                    eventsQueue.clear();
			}
			stopExecutionFlag = bStop;
		}
		
		//	@return whether the value entered by the user is valid
		protected internal virtual bool validCtrlValue(string value, Control ctrl, bool updateCtrl)
		{
			ValidationDetails valDetails;
			string prevValue;
			bool modified = false;

			// With no control, the value is treated as invalid.
			if (ctrl == null)
				return false;

            prevValue = ctrl.getValue();

            // Trailing spaces are ignored when comparing. Example: "abc  " against "abc" counts as
            // unchanged, so validation runs only if the keystroke flag is set.
            modified = !XMLparser.rtrim(value).Equals(XMLparser.rtrim(prevValue));
            if (modified || ctrl.keyStrokeOn())
            {
                try
                {
                    // A NullReferenceException from buildPicture on a control without a picture
                    // counts as valid input. Then the display is not updated and no value is
                    // stored.
                    valDetails = ctrl.buildPicture(prevValue, value);
                }
                catch (System.NullReferenceException npe)
                {
                    if (ctrl.getPIC() == null)
                    {
                        return true;
                    }
                    else
                    {
                        throw npe;
                    }
                }
                // evaluate fills the display value and the failure flag read below.
                valDetails.evaluate();

				// The control shows the formatted value even when validation fails.
				guiManager.setCtrlVal(ctrl, valDetails.getDispValue()); // update display value 

				// A failed value clears the user-modified flag so the same text is not treated as
				// a pending change.
				if (valDetails.validationFailed())
				{
					ctrl.setModifiedByUser(false);
					return false;
				}
				else
				{
                    // A valid value records the control as last modified; the interactive-update
                    // flag is set only when the text actually changed.
                    ctrl.getTask().setLastModifiedCtrl(ctrl);
					
					if (modified)
					{
						ctrl.setInteractiveUpdate(true); // field assigned with some value
					}
					// Only callers that pass updateCtrl store the value in the control; prompt and
					// force-exit checks just validate.
					if (updateCtrl)
					{
						ctrl.setValue(valDetails);
					}
				}
            }
            else if (ctrl.checkProp(52, !REAL_ONLY) && ctrl.checkProp(53, REAL_ONLY))
            {
				// message : "Required input field. Please enter data"
				guiManager.setMagicEvent(true);
				// An unchanged control that fails properties 52 and 53 is rejected with the
				// required-input message shown in the status bar.
				guiManager.writeToStatus(clientManager.getMessageString(MsgInterface.RT_STR_FLD_MUST_UPDATED));
				return false;
			}
			
			return true;
		}
		

		/// <summary>
		/// Property 197 is set to modify mode before the form removes the record.
		/// </summary>
		private void  delCurrRec(Task task, bool inForceDel)
		{
			Control ctrl;
			DataView dataView = task.getDataView();
			task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
			task.getForm().delCurrRec();
			// A remaining current record that is not itself deleted is reopened and the previously
			// parked control re-entered; a forced delete skips this.
			if (dataView.getCurrRecIdx() >= 0)
			{
				if (dataView.getCurrRec().getMode() != ConstInterface.OP_DELETE)
				{
					if (!inForceDel)
					{
						ctrl = task.getLastParkedCtrl();
						handleInternalEvent(task, EVENT_REC_PREFIX);
						if (!stopExecution())
						{
							handleInternalEvent(ctrl, EVENT_CTRL_PREFIX);
						}
						else
						{
						    // When the reopened record stops execution, the control cannot be
						    // parked and an exception carries its name.
						    throw new System.ApplicationException(clientManager.getMessageString(MsgInterface.STR_CANNOT_PARK) + " " + ctrl.getControlName());
						}
					}
				}
			}
			else if (!task.getInCreateLine())
			{
				// When no record is left and no new line is being created, the task ends with a
				// non-reversible code 14.
				handleNonReversibleEvent(task, 14);
			}
		}

		protected internal virtual void  buildXML(System.Text.StringBuilder message)
		{
			// An empty queue adds nothing to the message, not even the enclosing tag.
			if (eventsQueue.isEmpty())
			{
				return ;
			}
			
			message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_EVENTS_QUEUE + ConstInterface.TAG_CLOSE);
			// Serializing drains the queue, so these events are not handled locally afterwards.
			while (!eventsQueue.isEmpty())
			{
				RunTimeEvent evt = getEvent();
				evt.buildXML(message);
			}

			message.Append("\n</" + ConstInterface.MG_TAG_EVENTS_QUEUE + ConstInterface.TAG_CLOSE);
		}
			
		// this method calls a prompt routine
		//	@param prompt if true - don't execute any commands - get init param
		//	@param ctrl control for which execute a prompt
		protected internal virtual bool selectProg(Control ctrl, bool prompt)
		{
			Property ctrlProp;
			CommandsTable serverCmdsTab;
			Command execOperCmd;
			string promptVal = null;
			char selMode = '\0';
						
			string currValue, mgValue;
			bool didPrompt = false;

			// Returns true only when a selection event was raised or a selection command was
			// queued.
			Task task = ctrl.getTask();
			
			// Nothing happens unless the control has property 58 with a value and can be parked.
			ctrlProp = ctrl.getProp(58);
			if (ctrlProp != null && (ctrlProp.getValue() != null && ctrl.isParkable()))
			{
				promptVal = ctrl.getProp(59).getValue();
				if (promptVal != null)
				{
					// The select mode is the first character of property 59's value; with no value
					// it stays '\0', matching neither mode.
					selMode = promptVal[0];
				}
				
				// With prompt true, only the PROMPT mode acts: code 34 comes back here with prompt
				// false and sends the command, and the control's text is then selected.
				if (prompt)
				{
					// if need to prompt right away, do this
					if (selMode == SELECT_MODE_PROMPT)
					{
						handleInternalEvent(ctrl, 34);
						
						didPrompt = true;
						guiManager.setSelect(ctrl);
					}
				}
				else
				{
					// The on-screen value is validated without updating the control; a bad value
					// stops execution, emptying the queue.
					currValue = guiManager.getCtrlVal(ctrl);
					if (!validCtrlValue(currValue, ctrl, false))
					{
						setStopExecution(true);
					}
					else
					{
						Environment environment = clientManager.getEnvironment();
						System.Text.StringBuilder output = new System.Text.StringBuilder();
						// Send the prompt argument value
						mgValue = ctrl.getMgValue(currValue, task.getCompIdx());
						// The control's value, converted to the stored format, is written as XML
						// with twice the environment's significant number size as the size limit,
						// and sent as the argument of an exec-oper command.
						Record.valToXml(output, mgValue, ctrl.getDataType(), environment.getDebugLevel(),
						                environment.getSignificantNumSize() * 2);

						serverCmdsTab = task.getMGData().getServerCmdsTab();
						execOperCmd = Command.createExecOperCommand(task.getTaskId(), null, int.MinValue, ctrl.getDitIdx(), output.ToString(), clientManager, true);
						serverCmdsTab.addCmd(execOperCmd);

						guiManager.openWin(task, "", null, null, false, false);
						
						// When the task has subtasks, the control is told not to take focus.
						if (ctrl.getTask().hasSubTasks())
						{
							ctrl.setDoNotFocus();
						}
						
						// The AFTER mode moves to the next control through code 63 once the
						// command is queued.
						if (selMode == SELECT_MODE_AFTER)
						{
							handleInternalEvent(ctrl, 63);
						}
						
						didPrompt = true;
					}
				}
			}
			return didPrompt;
		}

		// execute verifies on controls, starting after src control, stops before dst control or ends on last
		// Returns whether verify execution was successful or not
		private bool executeVerifyHandlers(Task task, Control aSrcCtrl, Control aDstCtrl)
		{
			bool ret = true;
			int direction = 1;
			Control srcCtl = null, dstCtrl = null;
			Field fld = null;
			DataView dataView = task.getDataView();
			dataView.getFieldsTab();
			Form form = task.getForm();
			
			// Backup current flow mode
			int flowMode = task.getFlowMode();
			
			// With neither control given there is nothing to walk and the result is false.
			if (aSrcCtrl == null && aDstCtrl == null)
				return false;
			
			srcCtl = aSrcCtrl; dstCtrl = aDstCtrl;

			// Compute Task Flow
			if (srcCtl != null && dstCtrl != null)
			{
                // The walk goes backwards when the source comes after the destination in tab
                // order. Example: source index 6 and destination index 2 give FLOW_BACK.
                if (form.ctrlTabOrderIdx(srcCtl) > form.ctrlTabOrderIdx(dstCtrl))
                    direction = Task.FLOW_BACK;                
			}
			
			// With no destination, the walk runs to the last tabbed control.
			if (dstCtrl == null)
				dstCtrl = form.getLastTabbedCtrl();
			
            // A spinning record always walks forward, overriding the direction above.
            if (task.getRecordSpinning()) 
                direction = 1;

            task.setDirection(direction);
            task.setFlowMode(2);
			// The source control itself is not verified, because each pass first advances to the
			// next tab control. A given destination is excluded by the check at 2264, while the
			// last tabbed control used as a default is included.
			while (ret && srcCtl != dstCtrl)
			{
				if (srcCtl != null && srcCtl.getField() != null)
				{
					Task currTsk = srcCtl.getTask();
				}
				
				// Running out of tab controls ends the walk before the destination is reached.
				srcCtl = form.getNextTabCtrl(srcCtl, (direction == 1));
				// the walk ends with the tab order
				if (srcCtl == null)
					break;
				fld = srcCtl.getField();
				if (fld != null)
				{
					if (srcCtl == null || srcCtl.getTask() == task)
					{
						// Only controls with a field in this task, other than the given
						// destination, are verified.
						if (srcCtl != null && srcCtl != aDstCtrl)
						{
							if (ret && srcCtl.hasVerifyHandler())
							{
								handleInternalEvent(srcCtl, EVENT_CTRL_VERIFY);
								// A failed verify parks the user on that control: the stop is
								// cleared for its control prefix, then reasserted without emptying
								// the queue, and the walk ends with false.
								if (stopExecution())
								{
									setStopExecution(false);
									task.setCurrVerifyCtrl( srcCtl );
									guiManager.setFocus(srcCtl);

                                    handleInternalEvent(srcCtl, EVENT_CTRL_PREFIX);

                                    setStopExecution(true, false);

									ret = false;
								}
							}
						}
					}
				}
			}

            // The direction goes back to 0 and the flow mode to the value saved before the walk.
            task.setDirection(0);
			task.setFlowMode(0);
			task.setFlowMode(flowMode);
			return ret;
		}
		
		// according to a flag in task, this function pops a confirmation message and returns whether update should be confirmed.
		private bool updateConfirmed(Task task)
		{
			// No task means the update is not confirmed.
			if (task == null)
				return false;
			// Only property 204 shows the dialog; without it the update is confirmed silently.
			bool mustConfirmInModify = task.checkProp(204, !REAL_ONLY);
			char confirmed;
			if (mustConfirmInModify)
			{
				if (guiManager.confirm(MsgInterface.CRF_STR_CONF_UPD))
					confirmed = 'Y';
				else
					confirmed = 'C';
			}
			else
				confirmed = 'Y';
			
			// Cancelling stops execution, emptying the queue, and puts focus back on the last
			// parked control.
			switch (confirmed)
			{
				case 'C':  //cancel
					setStopExecution(true);
					guiManager.setFocus(task.getLastParkedCtrl());
					return false;
				
				case 'Y':
					break;
				
				default: 
					clientManager.writeErrorToLog("in clientManager.updateConfirmed() illegal confirmation code: " + mustConfirmInModify);
					break;
			}
			return true;
		}

		protected internal virtual void  setVer(int ver_)
		{
			ver = ver_;
		}
		protected internal virtual void  setSubVer(int subver_)
		{
			subver = subver_;
		}
		protected internal virtual void  setContextId(string contextId_)
		{
			contextId = contextId_;
		}
		protected internal virtual void  setHttpReq(string httpReq_)
		{
			httpReq = httpReq_;
		}
		protected internal virtual void  setCompMainPrgTab(CompMainPrgTable compMainPrgTable_)
		{
			compMainPrgTab = compMainPrgTable_;
		}
		protected internal virtual void  setEndOfWork(bool endOfWork_)
		{
	        clientManager.writeGuiToLog("EOW<--" + endOfWork_);
			endOfWork = endOfWork_;
            // A true value is passed on through signalEOW; false only records the state.
            if (endOfWork)
            {
                // notify messageQueue of the end of the task
                clientManager.signalEOW();
            }
		}
		protected internal virtual bool getEndOfWork()
		{
			return endOfWork;
		}
		protected internal virtual Queue getJSEventsQueue()
		{
			return jsEventsQueue;
		}
        protected internal virtual Queue getGuiCmdsQueue()
		{
            return guiCmdsQueue;
		}
		protected internal virtual CompMainPrgTable getCompMainPrgTab()
		{
			return compMainPrgTab;
		}
		protected internal virtual string getHttpReq()
		{
			return httpReq;
		}
		protected internal virtual string getContextId()
		{
			return contextId;
		}
		protected internal virtual int getSubVer()
		{
			return subver;
		}
		protected internal virtual int getVer()
		{
			return ver;
		}

		/// <summary>
		/// True only while handleNonReversibleEvent is handling code 13 or 14.
		/// </summary>
		protected internal virtual bool inNonReversibleExit()
		{
			return isNonReversibleExit;
		}

		protected internal virtual void pushRtEvent(RunTimeEvent rtEvt)
		{
			rtEvents.Push(rtEvt);
		}

		/// <summary>
		/// An empty stack returns null instead of throwing.
		/// </summary>
		protected internal virtual RunTimeEvent popRtEvent()
		{
			if (rtEvents.Count == 0)
				return null;
			else
                return (RunTimeEvent)rtEvents.Pop();
		}

		/// <summary>
		/// Peeks without removing; null when no event is being handled.
		/// </summary>
		protected internal virtual RunTimeEvent getLastRtEvent()
		{
			if (rtEvents.Count == 0)
				return null;
			else
                return (RunTimeEvent)rtEvents.Peek();
		}

		/// <summary>
		/// False when no event is being handled, or when the innermost one is an internal code
		/// 1002, 1008 or a record or control prefix or suffix; true for everything else.
		/// </summary>
		private bool currHandlerHasTrigger()
		{
			RunTimeEvent lastEvent = getLastRtEvent();

			if (lastEvent == null)
				return false;

			// Check if it a former internal event
			if (lastEvent.getType() == ConstInterface.EVENT_TYPE_INTERNAL)
			{
				switch (lastEvent.getInternalCode())
				{
					case 1002:
					case EVENT_REC_PREFIX:
					case EVENT_REC_SUFFIX:
					case EVENT_CTRL_PREFIX:
					case EVENT_CTRL_SUFFIX:
					case 1008:
						return false;
				}
			}

			return true;
		}

		protected internal virtual void setIgnoreUnknownAbort(bool val)
		{
			ignoreUnknownAbortFlag = val;
		}

		protected internal virtual bool ignoreUnknownAbort()
		{
			return ignoreUnknownAbortFlag;
		}
		
		protected internal virtual FlowMonitorQueue getFlowMonitorQueue()
		{
			return flowMonitor;
		}

		/// <summary>
		/// The control's own help value wins; the form's is used only when the control has none. A
		/// null control gives null.
		/// </summary>
		protected internal virtual string getHelpUrl(Control ctrl)
		{
			string helpgUrl = null;
			if (ctrl != null)
			{
				helpgUrl = ctrl.getHelpUrl();
			}
			
			if (helpgUrl == null && ctrl != null)
			{
				Form form = ctrl.getForm();
				if (form != null)
				{
					helpgUrl = form.getHelpUrl();
				}
			}
			return helpgUrl;	
		}

		/// <summary> Notify the server that a task is failing due to execution context overlay</summary>
		protected internal virtual void failTaskOverlay(string taskId, MGData mgd)
		{
            // A null task id sends nothing.
            if (taskId != null)
            {
                // Unknown aborts are ignored only while this exit command is sent, and the finally
                // turns that off even when the server call throws.
                setIgnoreUnknownAbort(true);
                try
                {
                    Command cmd = Command.createNonReversibleExitCommand(taskId, clientManager);
                    mgd.getServerCmdsTab().addCmd(cmd);
                    clientManager.getServer().callAppServer(false);
                }
                finally
                {
                    setIgnoreUnknownAbort(false);
                }
            }
		}

		/// <summary>
		/// Ends the first task of the given MG data with the stop cleared, so its prefixes and
		/// suffixes can run.
		/// </summary>
		protected internal virtual bool abortMgd(MGData mgd, string newId)
		{
			bool bStopExec = stopExecution(); // save stopExecution state
			setStopExecution(false);
			
			mgd.getFirstTask().endTask(true, false);
			
			// If ending was stopped, the server is told about the overlay failure and the stop
			// stays set.
			if (stopExecution())
			{
				failTaskOverlay(newId, mgd);
				return false;
			}
			
			// On success the caller's stop state comes back without emptying the queue.
			setStopExecution(bStopExec, false); // restore stopExecution state

			return true;
		}
		
		protected internal virtual bool abortDescendentMgds(MGData mgd, string newId)
		{
			int mgdIdx = mgd.getId();
			MGData[] mgdArr = clientManager.getMgDataTab().getDescendentMgds(mgdIdx);
			bool bResult = true;
			// MG data 0 is never cascaded, and the call returns true.
			if (mgdIdx > 0)
			{
				for (int i = 0; i < mgdArr.Length; i++)
				{
					// Descendants already aborting, or whose first task descends from this MG
					// data's first task, are left alone. The first failed abort returns false and
					// the remaining descendants are not touched.
					if (!mgdArr[i].isAborting() && !mgdArr[i].getFirstTask().isDescendentOf(mgd.getFirstTask()))
					{
						bResult = abortMgd(mgdArr[i], newId);
						if (!bResult)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Comparison with the transaction scope value; a cleared scope '\0' reads as false.
		/// </summary>
		protected internal virtual bool isEventScopeTrans()
		{
			return eventScope == EVENT_SCOPE_TRANS;
		}
		protected internal virtual void setEventScopeTrans()
		{
			eventScope = EVENT_SCOPE_TRANS;
		}
		protected internal virtual void clearEventScope()
		{
			eventScope = '\0';
		}
	}
}
