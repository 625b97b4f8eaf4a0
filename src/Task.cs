/*
 * A task of the application: its properties, expressions, data view and form, its place in the
 * task tree (parent, sub-tasks, the task whose context runs its code), its mode and level, and the
 * state of its flow (parked, clicked and verified controls, record prefix and suffix, direction).
 * Its data: <task id taskid public_name ctl_idx mainprg isPrg nullArithmetic mainlevel recovery>
 * holding exptable, prop, dvheader, form, dataview, eventhandlers, links and its sub-tasks, in
 * this order (an id is read before it is referred to).
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	internal class Task
	{
		protected internal const int FLOW_BACK = -1;

		private readonly ClientManager clientManager;
		private MGData mgData;
		private Task parent;
		private Task contextTask;
		private TasksTable subTasks;
		private PropTable propTab;
		private Hashtable expTab;
		private DataView dataView;
		private Form form;
		private TaskCache taskCache;
		private HandlersTable handlersTab;
		private ArrayList links;

		private String taskId;
		private String originalTaskId;
		private String externalTaskId;
		private String publicName;
		private int compIdx;
		private bool mainProg;
		private bool program;
		private char nullArithmetic;
		private String mainLevel;
		private int loopCounter;

		private char level = ConstInterface.TASK_LEVEL_NONE;
		private char originalTaskMode;
		private int flowMode;
		private int direction;
		private bool started;
		private bool inStartProcess;
		private char recovery = ' ';
		private bool aborting;
		private bool tryingToStop;
		private bool execEndTask;
		private bool confirmInDeleteMode;
		private bool inCreateLine;
		private bool inRecordSuffix;
		private bool inRefreshRecords;
		private bool inSelect_;
		private bool afterRetry;
		private bool preventRecordSuffix;
		private bool recordSpinning;
		private bool firstRecordCycle;
		private bool evalOldValues;
		private char transFailedLevel = ConstInterface.TRANS_NONE;

		private Field currField;
		private Control lastParkedCtrl;
		private Control lastClickedCtrl;
		private Control lastModifiedCtrl;
		private Control currVerifyCtrl;

		protected internal Task(ClientManager clientManager_)
		{
			clientManager = clientManager_;
			subTasks = new TasksTable();
			propTab = new PropTable(clientManager);
			expTab = new Hashtable();
			dataView = new DataView(this);
			taskCache = new TaskCache();
			handlersTab = new HandlersTable();
			links = new ArrayList();
		}

		/// <summary>
		/// Reads the task whose tag the parser is at, with its sub-tasks. A new task joins the window's
		/// data mgData_ as a sub-task of parent_ (null for none); a task of the window reads what the
		/// tag brings anew.
		/// </summary>
		protected internal virtual void fillData(MGData mgData_, Task parent_)
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			if (mgData == null)
			{
				mgData = mgData_;
				parent = parent_;
				mgData.getTaskTab().addTask(this);
				if (parent != null)
					parent.subTasks.addTask(this);
			}
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
				initElement((String)attrs[i], (String)attrs[i + 1]);
			while (initInnerObjects(xmlParser, xmlParser.getNextTag()))
				;
		}

		private void initElement(String attr, String val)
		{
			if (attr.Equals(ConstInterface.MG_ATTR_ID))
				taskId = originalTaskId = val;
			else if (attr.Equals(ConstInterface.MG_ATTR_TASKID))
				externalTaskId = val;
			else if (attr.Equals(ConstInterface.MG_ATTR_PUBLIC))
				publicName = clientManager.getXMLParser().ChangeSpecial(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_CTL_IDX))
				compIdx = XMLparser.getInt(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_MAINPRG))
				mainProg = XMLparser.getBoolean(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_ISPRG))
				program = XMLparser.getBoolean(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_NULL_ARITHMETIC))
				nullArithmetic = val[0];
			else if (attr.Equals(ConstInterface.MG_ATTR_TASK_MAINLEVEL))
				mainLevel = val;
			else if (attr.Equals(ConstInterface.MG_ATTR_RECOVERY))
				recovery = val[0];
			else
				clientManager.writeErrorToLog("There is no such attr. to <task> tag, insert case to Task.initElement for " + attr);
		}

		private bool initInnerObjects(XMLparser xmlParser, String foundTagName)
		{
			if (foundTagName == null)
				return false;
			if (foundTagName.Equals(ConstInterface.MG_TAG_PROP))
				propTab.fillData(this, Property.PARENT_TYPE_TASK, this);
			else if (foundTagName.Equals(ConstInterface.MG_TAG_EXPTABLE))
			{
				xmlParser.setCurrIndex2EndOfTag();
				while (ConstInterface.MG_TAG_EXP.Equals(xmlParser.getNextTag()))
				{
					Expression exp = new Expression();
					expTab[exp.fillData(this)] = exp;
				}
				xmlParser.setCurrIndex2EndOfTag();
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_DVHEADER))
				dataView.getFieldsTab().fillData(this);
			else if (foundTagName.Equals(ConstInterface.MG_TAG_FORM))
			{
				form = new Form(clientManager);
				form.fillData(this);
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_DATAVIEW))
				dataView.fillData();
			else if (foundTagName.Equals(ConstInterface.MG_TAG_EVENTHANDLERS))
			{
				xmlParser.setCurrIndex2EndOfTag();
				while (ConstInterface.MG_TAG_HANDLER.Equals(xmlParser.getNextTag()))
				{
					EventHandler handler = new EventHandler();
					handler.fillData(this);
					handlersTab.add(handler);
					if (handler.getEvent().getType() == ConstInterface.EVENT_TYPE_EXPRESSION)
						mgData.getExpHandlers().add(handler);
					else if (handler.getEvent().getType() == ConstInterface.EVENT_TYPE_TIMER)
						mgData.getTimerHandlers().add(handler);
				}
				xmlParser.setCurrIndex2EndOfTag();
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_LINKS))
			{
				xmlParser.setCurrIndex2EndOfTag();
				while (ConstInterface.MG_TAG_LINK.Equals(xmlParser.getNextTag()))
				{
					Link link = new Link(this);
					link.fillData();
					links.Add(link);
				}
				xmlParser.setCurrIndex2EndOfTag();
			}
			else if (foundTagName.Equals(ConstInterface.MG_TAG_TASK))
				(mgData.getTaskOfTag(xmlParser) ?? new Task(clientManager)).fillData(mgData, this);
			else if (foundTagName.Equals("/" + ConstInterface.MG_TAG_TASK))
			{
				xmlParser.setCurrIndex2EndOfTag();
				return false;
			}
			else
			{
				clientManager.writeErrorToLog("There is no such tag in Task.initInnerObjects(): " + foundTagName);
				return false;
			}
			return true;
		}

		/* ================================= structure =============================== */

		protected internal virtual ClientManager getClientManager()
		{
			return clientManager;
		}

		protected internal virtual MGData getMGData()
		{
			return mgData;
		}

		protected internal virtual int getWinNum()
		{
			return mgData.getId();
		}

		protected internal virtual Task getParent()
		{
			return parent;
		}

		/// <summary> The task whose context runs this task's code: the task itself unless a handler set another.</summary>
		protected internal virtual Task getContextTask()
		{
			return contextTask ?? this;
		}

		protected internal virtual void setContextTask(Task contextTask_)
		{
			contextTask = contextTask_;
		}

		protected internal virtual bool hasSubTasks()
		{
			return subTasks.getSize() > 0;
		}

		/// <returns> the task gen generations up (0 is this task), or null past the root</returns>
		protected internal virtual Task getTaskAncestor(int gen)
		{
			Task task = this;
			for (int i = 0; i < gen && task != null; i++)
				task = task.getParent();
			return task;
		}

		/// <returns> the number of tasks from this one to the root, both counted</returns>
		/// <remarks> every caller passes false; the flag selects nothing yet</remarks>
		protected internal virtual int getTaskDepth(bool flag)
		{
			int depth = 0;
			for (Task task = this; task != null; task = task.getParent())
				depth++;
			return depth;
		}

		/// <summary> Fills tasks[i] with the task i generations up, for as many as tasks holds.</summary>
		/// <remarks> every caller passes false; the flag selects nothing yet</remarks>
		protected internal virtual void pathToRoot(Task[] tasks, bool flag)
		{
			Task task = this;
			for (int i = 0; i < tasks.Length && task != null; i++)
			{
				tasks[i] = task;
				task = task.getParent();
			}
		}

		/// <returns> true when ancestor is this task or one of its parents</returns>
		protected internal virtual bool isDescendentOf(Task ancestor)
		{
			for (Task task = this; task != null; task = task.getParent())
				if (task == ancestor)
					return true;
			return false;
		}

		protected internal virtual Form getForm()
		{
			return form;
		}

		protected internal virtual DataView getDataView()
		{
			return dataView;
		}

		protected internal virtual TaskCache getTaskCache()
		{
			return taskCache;
		}

		protected internal virtual Expression getExpById(int id)
		{
			return (Expression)expTab[id];
		}

		protected internal virtual HandlersTable getHandlersTab()
		{
			return handlersTab;
		}

		/// <returns> the link with the id, or null</returns>
		protected internal virtual Link getLink(int id)
		{
			foreach (Link link in links)
				if (link.getId() == id)
					return link;
			return null;
		}

		/* ================================= ids and names =============================== */

		protected internal virtual String getTaskId()
		{
			return taskId;
		}

		protected internal virtual String getOriginalTaskId()
		{
			return originalTaskId;
		}

		protected internal virtual String getExternalTaskId()
		{
			return externalTaskId;
		}

		protected internal virtual String getPublicName()
		{
			return publicName;
		}

		protected internal virtual int getCompIdx()
		{
			return compIdx;
		}

		protected internal virtual bool isMainProg()
		{
			return mainProg;
		}

		protected internal virtual bool isProgram()
		{
			return program;
		}

		/// <returns> true when the task's form shows inside its parent's form (Form.isSubForm)</returns>
		protected internal virtual bool isSubForm()
		{
			return form != null && form.isSubForm();
		}

		protected internal virtual char getNullArithmetic()
		{
			return nullArithmetic;
		}

		protected internal virtual String getMainLevel()
		{
			return mainLevel;
		}

		/// <returns> the break level of the event the task runs now (RunTimeEvent.getBrkLevel), or when it
		/// runs none, BRK_LEVEL_REC_MAIN in a record and "" outside one</returns>
		protected internal virtual String getBrkLevel()
		{
			RunTimeEvent evt = clientManager.getEventsManager().getLastRtEvent();
			if (evt != null && evt.getTask() == this)
				return evt.getBrkLevel(false);
			return (level == ConstInterface.TASK_LEVEL_RECORD || level == ConstInterface.TASK_LEVEL_CONTROL) ? ConstInterface.BRK_LEVEL_REC_MAIN : "";
		}

		protected internal virtual int getLoopCounter()
		{
			return loopCounter;
		}

		protected internal virtual void setLoopCounter(int loopCounter_)
		{
			loopCounter = loopCounter_;
		}

		/* ================================= properties =============================== */

		protected internal virtual Property getProp(int propId)
		{
			return propTab.getPropById(propId);
		}

		protected internal virtual bool checkProp(int propId, bool defaultRetVal)
		{
			Property prop = getProp(propId);
			return (prop == null ? defaultRetVal : prop.getValueBoolean());
		}

		protected internal virtual void setProp(int propId, char val)
		{
			getProp(propId).setValue(val.ToString());
		}

		/// <returns> the task's mode, kept in its mode property (197)</returns>
		protected internal virtual char getMode()
		{
			return getProp(197).getValue()[0];
		}

		protected internal virtual char getOriginalTaskMode()
		{
			return originalTaskMode;
		}

		protected internal virtual void setOriginalTaskMode(char mode)
		{
			originalTaskMode = mode;
		}

		/* ================================= fields =============================== */

		/// <returns> the field with the id in this task's data view</returns>
		protected internal virtual Field getField(int id)
		{
			return dataView.getFieldsTab().getField(id);
		}

		/// <returns> the field at idx of the task parentIdx generations up</returns>
		/// <remarks> every caller passes true; the flag selects nothing yet</remarks>
		protected internal virtual Field getField(int parentIdx, int idx, bool flag)
		{
			return getTaskAncestor(parentIdx).getField(idx);
		}

		protected internal virtual Field getCurrField()
		{
			return currField;
		}

		protected internal virtual int getCurrFieldIdx()
		{
			return currField.getId();
		}

		protected internal virtual Field getFieldByName(String name)
		{
			return ctl_itm_2_parent_vee(getIndexOfFieldByName(name) - 1);
		}

		/// <returns> the item (from 1) of the field named name in this task or, failing that, the nearest
		/// ancestor that has one; 0 when none has</returns>
		protected internal virtual int getIndexOfFieldByName(String name)
		{
			for (int gen = 0; gen < getTaskDepth(false); gen++)
			{
				Task task = getTaskAncestor(gen);
				for (int i = 0; task.getField(i) != null; i++)
					if (name.Equals(task.getField(i).getName()))
						return ctl_itm_4_parent_vee(gen, i + 1);
			}
			return 0;
		}

		/// <returns> the field of item itm (from 0), or null: the items are the fields of the tasks from the
		/// root of the task tree down to this task, the root's first</returns>
		protected internal virtual Field ctl_itm_2_parent_vee(int itm)
		{
			for (int gen = getTaskDepth(false) - 1; gen >= 0 && itm >= 0; gen--)
			{
				Task task = getTaskAncestor(gen);
				int count = task.dataView.getFieldsTab().getSize();
				if (itm < count)
					return task.getField(itm);
				itm -= count;
			}
			return null;
		}

		/// <returns> the item of field idx (from 1) of the task parentIdx generations up</returns>
		protected internal virtual int ctl_itm_4_parent_vee(int parentIdx, int idx)
		{
			for (Task task = getTaskAncestor(parentIdx + 1); task != null; task = task.getParent())
				idx += task.dataView.getFieldsTab().getSize();
			return idx;
		}

		protected internal virtual void setEvalOldValues(bool evalOldValues_)
		{
			evalOldValues = evalOldValues_;
		}

		/* ================================= flow state =============================== */

		protected internal virtual char getLevel()
		{
			return level;
		}

		protected internal virtual void setLevel(char level_)
		{
			level = level_;
		}

		protected internal virtual int getFlowMode()
		{
			return flowMode;
		}

		protected internal virtual void setFlowMode(int flowMode_)
		{
			flowMode = flowMode_;
		}

		protected internal virtual void setDirection(int direction_)
		{
			direction = direction_;
		}

		protected internal virtual bool isStarted()
		{
			return started;
		}

		protected internal virtual bool isAborting()
		{
			return aborting;
		}

		protected internal virtual bool isTryingToStop()
		{
			return tryingToStop;
		}

		protected internal virtual bool getExecEndTask()
		{
			return execEndTask;
		}

		protected internal virtual bool mustConfirmInDeleteMode()
		{
			return confirmInDeleteMode;
		}

		protected internal virtual bool getInCreateLine()
		{
			return inCreateLine;
		}

		protected internal virtual void setInCreateLine(bool inCreateLine_)
		{
			inCreateLine = inCreateLine_;
		}

		protected internal virtual bool getInRecordSuffix()
		{
			return inRecordSuffix;
		}

		protected internal virtual void setInRecordSuffix(bool inRecordSuffix_)
		{
			inRecordSuffix = inRecordSuffix_;
		}

		protected internal virtual bool IsInRefreshRecords()
		{
			return inRefreshRecords;
		}

		protected internal virtual void setInRefreshRecords(bool inRefreshRecords_)
		{
			inRefreshRecords = inRefreshRecords_;
		}

		protected internal virtual bool inSelect()
		{
			return inSelect_;
		}

		protected internal virtual void setInSelect(bool inSelect__)
		{
			inSelect_ = inSelect__;
		}

		protected internal virtual bool getAfterRetry()
		{
			return afterRetry;
		}

		protected internal virtual void setAfterRetry(bool afterRetry_)
		{
			afterRetry = afterRetry_;
		}

		protected internal virtual bool getPreventRecordSuffix()
		{
			return preventRecordSuffix;
		}

		protected internal virtual void setPreventRecordSuffix(bool preventRecordSuffix_)
		{
			preventRecordSuffix = preventRecordSuffix_;
		}

		protected internal virtual bool getRecordSpinning()
		{
			return recordSpinning;
		}

		protected internal virtual void setRecordSpinning(bool recordSpinning_)
		{
			recordSpinning = recordSpinning_;
		}

		protected internal virtual bool isFirstRecordCycle()
		{
			return firstRecordCycle;
		}

		protected internal virtual void isFirstRecordCycle(bool firstRecordCycle_)
		{
			firstRecordCycle = firstRecordCycle_;
		}

		/* ================================= controls =============================== */

		protected internal virtual Control getLastParkedCtrl()
		{
			return lastParkedCtrl;
		}

		/// <summary> The task parks on ctrl, and its field becomes the current field.</summary>
		protected internal virtual void setLastParkedCtrl(Control ctrl)
		{
			lastParkedCtrl = ctrl;
			currField = (ctrl == null) ? null : ctrl.getField();
		}

		/// <returns> the name of the control last parked on in the task gen generations up, or ""</returns>
		protected internal virtual String getLastParkedCtrlName(int gen)
		{
			Control ctrl = getTaskAncestor(gen).getLastParkedCtrl();
			return (ctrl == null) ? "" : ctrl.getName();
		}

		protected internal virtual Control getLastClickedControl()
		{
			return lastClickedCtrl;
		}

		protected internal virtual void setLastClickedControl(Control ctrl)
		{
			lastClickedCtrl = ctrl;
		}

		protected internal virtual void setLastModifiedCtrl(Control ctrl)
		{
			lastModifiedCtrl = ctrl;
		}

		protected internal virtual Control getCurrVerifyCtrl()
		{
			return currVerifyCtrl;
		}

		protected internal virtual void setCurrVerifyCtrl(Control ctrl)
		{
			currVerifyCtrl = ctrl;
		}

		/* ================================= flow =============================== */

		/// <summary>
		/// Starts the task, unless it has started, and then its sub-tasks: its form's controls are
		/// ordered, its timers set, the task prefix runs, its form shows the current record and the
		/// record prefix runs; a task that is no subform then parks on its first control.
		/// </summary>
		protected internal virtual void start()
		{
			EventsManager eventsManager = clientManager.getEventsManager();
			bool starting = !started;
			if (starting)
			{
				inStartProcess = true;
				try
				{
					started = true;
					if (form != null)
					{
						form.init();
						if (!isSubForm())
							form.combineTabbingOrder(null);
					}
					for (int i = 0; i < handlersTab.getSize(); i++)
						if (handlersTab.getHandler(i).getEvent().getType() == ConstInterface.EVENT_TYPE_TIMER)
							clientManager.getGUIManager().startTimer(handlersTab.getHandler(i).getEvent().getSeconds(), false, this);
					eventsManager.handleInternalEvent(this, 1001);
					if (form != null && dataView.getCurrRec() != null)
					{
						form.setFormRefreshed();
						form.refreshDisplay('F');
						eventsManager.handleInternalEvent(this, 1003);
					}
				}
				finally
				{
					inStartProcess = false;
				}
			}
			for (int i = 0; i < subTasks.getSize(); i++)
				subTasks.getTask(i).start();
			if (starting && form != null && dataView.getCurrRec() != null && !isSubForm() && !eventsManager.stopExecution())
				moveToFirstCtrl();
		}

		/// <returns> true while the task is starting</returns>
		protected internal virtual bool startProcess()
		{
			return inStartProcess;
		}

		/// <summary>
		/// Ends the sub-tasks and then, unless onlyDescs, the task: its control, record and task suffix
		/// run, its task-level transaction is committed, its timers stop, and when it is the first task
		/// of a window other than the main one, the window closes. A reversible exit stops where a
		/// handler stops the execution.
		/// </summary>
		/// <returns> true when what was to end has ended</returns>
		protected internal virtual bool endTask(bool reversibleExit, bool onlyDescs)
		{
			EventsManager eventsManager = clientManager.getEventsManager();
			if (aborting)
				return true;
			tryingToStop = true;
			try
			{
				for (int i = subTasks.getSize() - 1; i >= 0; i--)
					if (!subTasks.getTask(i).endTask(reversibleExit, false))
						return false;
				if (onlyDescs)
					return true;
				if (started)
				{
					if (level == ConstInterface.TASK_LEVEL_CONTROL)
						eventsManager.handleInternalEvent(lastParkedCtrl, 1006);
					if (level == ConstInterface.TASK_LEVEL_RECORD && !eventsManager.stopExecution())
						eventsManager.handleInternalEvent(this, 1004);
					if (!eventsManager.stopExecution())
						eventsManager.handleInternalEvent(this, 1002);
					if (eventsManager.stopExecution())
					{
						if (reversibleExit)
							return false;
						eventsManager.setStopExecution(false);
					}
					checkAndCommit(reversibleExit, ConstInterface.TRANS_TASK_PREFIX);
				}
				aborting = true;
				clientManager.getGUIManager().removeTimers(this);
				if (mgData.getFirstTask() == this && mgData.getId() != 0)
					clientManager.getGUIManager().abort();
				return true;
			}
			finally
			{
				tryingToStop = false;
			}
		}

		/// <returns> true when evalPoint (ConstInterface.END_COND_EVAL_*) is the point at which the task
		/// checks its end condition (property 199, after the record when absent) and the condition
		/// (property 198) holds</returns>
		protected internal virtual bool evalEndCond(String evalPoint)
		{
			Property point = getProp(199);
			String taskPoint = (point == null) ? ConstInterface.END_COND_EVAL_AFTER : point.getValue();
			return evalPoint.Equals(taskPoint) && checkProp(198, false);
		}

		/// <summary> Shows the current record of a started task anew; with forceRefresh every control writes its value.</summary>
		protected internal virtual void refreshDisplay(bool forceRefresh)
		{
			if (!started || form == null || dataView.getCurrRec() == null)
				return;
			for (int i = 0; forceRefresh && form.getCtrl(i) != null; i++)
				form.getCtrl(i).forceRefresh();
			form.refreshDisplay('F');
		}

		/// <summary> Parks on the first control of the form that can be parked on.</summary>
		protected internal virtual void moveToFirstCtrl()
		{
			form.moveToFirstCtrl(false, clientManager.getMoveByTab());
		}

		/// <returns> the recovery that the task's data asked for (MG_ATTR_RECOVERY), ' ' for none</returns>
		protected internal virtual char getRecovery()
		{
			return recovery;
		}

		/// <summary> Carries out the recovery that the task's data asked for: the current record gets
		/// back the values it had before its edits, and shows them.</summary>
		protected internal virtual void processRecovery()
		{
			recovery = ' ';
			dataView.cancelEdit(true, false);
			refreshDisplay(true);
		}

		/// <returns> true when the form has subforms whose tasks have started, to be computed for a new record</returns>
		protected internal virtual bool checkRefreshSubTasks()
		{
			for (int i = 0; i < subTasks.getSize(); i++)
				if (subTasks.getTask(i).isSubForm() && subTasks.getTask(i).isStarted())
					return true;
			return false;
		}

		/// <summary> Runs the internal event (a record prefix or suffix) on the started tasks of the form's
		/// subforms, which follow the task's record, until one stops the execution.</summary>
		protected internal virtual void handleEventOnSlaveTasks(int internalEvtCode)
		{
			EventsManager eventsManager = clientManager.getEventsManager();
			for (int i = 0; i < subTasks.getSize() && !eventsManager.stopExecution(); i++)
			{
				Task subTask = subTasks.getTask(i);
				if (subTask.isSubForm() && subTask.isStarted() && !subTask.isAborting())
					eventsManager.handleInternalEvent(subTask, internalEvtCode);
			}
		}

		/// <returns> true when modes holds the letter of the task's flow now: S a step forward (flow mode 1),
		/// F a fast move forward (flow mode 2), s and f the same backward</returns>
		protected internal virtual bool checkFlowMode(String modes)
		{
			char mode;
			if (flowMode == 1)
				mode = 'S';
			else if (flowMode == 2)
				mode = 'F';
			else
				return false;
			if (direction == FLOW_BACK)
				mode = Char.ToLower(mode);
			return modes.IndexOf(mode) >= 0;
		}

		/// <summary>
		/// When the task's transaction begins at level_ (property 207, ConstInterface.TRANS_*) and its
		/// current record is among the modified ones, the transaction is committed: the server gets the
		/// modified records now; a call that fails leaves the transaction of level_ failed.
		/// </summary>
		protected internal virtual void checkAndCommit(bool reversibleExit, char level_)
		{
			Property trans = getProp(207);
			Record rec = dataView.getCurrRec();
			if (trans == null || trans.getValue()[0] != level_ || rec == null || !dataView.recInModifiedTab(rec.getId()))
				return;
			try
			{
				clientManager.getServer().callAppServer(false);
				transFailedLevel = ConstInterface.TRANS_NONE;
			}
			catch (ApplicationException e)
			{
				clientManager.writeErrorToLog("in Task.checkAndCommit(): " + e.Message);
				transFailedLevel = level_;
			}
		}

		/// <returns> true when the transaction of level_ failed to commit; for TRANS_NONE, that of any level</returns>
		protected internal virtual bool transactionFailed(char level_)
		{
			return transFailedLevel != ConstInterface.TRANS_NONE && (level_ == ConstInterface.TRANS_NONE || level_ == transFailedLevel);
		}

		/// <returns> the ids of the tasks from the root of the task tree down to this one, separated by ';'</returns>
		protected internal virtual StringBuilder queryTaskPath()
		{
			StringBuilder path = new StringBuilder(taskId);
			for (Task task = parent; task != null; task = task.getParent())
				path.Insert(0, task.getTaskId() + ";");
			return path;
		}

		/// <returns> true when the task takes the form property propId (its title) from its parent: it shows
		/// in its parent's window and is not that window's first task</returns>
		protected internal virtual bool inheritPropertyFromParent(int propId)
		{
			return parent != null && mgData.getFirstTask() != this;
		}

		/// <returns> the idx-th item (from 1) of the help table of the task's window, or else of the main window</returns>
		protected internal virtual String getHelpItem(int idx)
		{
			String item = mgData.getHelpItem(idx);
			if (item == null && mgData.getId() != 0)
				item = clientManager.getMgDataTab().getMGData(0).getHelpItem(idx);
			return item;
		}

		/// <summary> The task's cache, emptied before a refresh goes to the server.</summary>
		internal class TaskCache
		{
			private Hashtable cache = new Hashtable();

			protected internal virtual void clearCache()
			{
				cache.Clear();
			}
		}
	}
}
