/*
 * A task of the application: its properties, expressions, data view and form, its place in the
 * task tree (parent, sub-tasks, the task whose context runs its code), its mode and level, and the
 * state of its flow (parked, clicked and verified controls, record prefix and suffix, direction).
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

		private String taskId;
		private String originalTaskId;
		private String externalTaskId;
		private String publicName;
		private int compIdx;
		private bool mainProg;
		private bool program;
		private bool subForm;
		private char nullArithmetic;
		private String mainLevel;
		private String brkLevel;
		private int loopCounter;

		private char level = ConstInterface.TASK_LEVEL_NONE;
		private char originalTaskMode;
		private int flowMode;
		private int direction;
		private bool started;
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

		protected internal virtual Task getContextTask()
		{
			return contextTask;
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

		protected internal virtual bool isSubForm()
		{
			return subForm;
		}

		protected internal virtual char getNullArithmetic()
		{
			return nullArithmetic;
		}

		protected internal virtual String getMainLevel()
		{
			return mainLevel;
		}

		protected internal virtual String getBrkLevel()
		{
			return brkLevel;
		}

		protected internal virtual int getLoopCounter()
		{
			return loopCounter;
		}

		/* ================================= properties =============================== */

		protected internal virtual Property getProp(int propId)
		{
			if (propTab != null)
				return propTab.getPropById(propId);
			return null;
		}

		protected internal virtual bool checkProp(int propId, bool defaultRetVal)
		{
			bool retVal = defaultRetVal;
			Property prop = getProp(propId);
			if (prop != null)
				retVal = prop.getValueBoolean();
			return retVal;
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
			throw new NotImplementedException("Task.getFieldByName: not written yet");
		}

		protected internal virtual int getIndexOfFieldByName(String name)
		{
			throw new NotImplementedException("Task.getIndexOfFieldByName: not written yet");
		}

		protected internal virtual Field ctl_itm_2_parent_vee(int itm)
		{
			throw new NotImplementedException("Task.ctl_itm_2_parent_vee: not written yet");
		}

		protected internal virtual int ctl_itm_4_parent_vee(int parentIdx, int idx)
		{
			throw new NotImplementedException("Task.ctl_itm_4_parent_vee: not written yet");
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

		protected internal virtual void setLastParkedCtrl(Control ctrl)
		{
			lastParkedCtrl = ctrl;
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

		protected internal virtual void start()
		{
			throw new NotImplementedException("Task.start: not written yet");
		}

		protected internal virtual bool startProcess()
		{
			throw new NotImplementedException("Task.startProcess: not written yet");
		}

		protected internal virtual bool endTask(bool reversibleExit, bool onlyDescs)
		{
			throw new NotImplementedException("Task.endTask: not written yet");
		}

		protected internal virtual bool evalEndCond(String evalPoint)
		{
			throw new NotImplementedException("Task.evalEndCond: not written yet");
		}

		protected internal virtual void refreshDisplay(bool forceRefresh)
		{
			throw new NotImplementedException("Task.refreshDisplay: not written yet");
		}

		protected internal virtual void moveToFirstCtrl()
		{
			throw new NotImplementedException("Task.moveToFirstCtrl: not written yet");
		}

		protected internal virtual bool checkRefreshSubTasks()
		{
			throw new NotImplementedException("Task.checkRefreshSubTasks: not written yet");
		}

		protected internal virtual void handleEventOnSlaveTasks(int internalEvtCode)
		{
			throw new NotImplementedException("Task.handleEventOnSlaveTasks: not written yet");
		}

		protected internal virtual bool checkFlowMode(String modes)
		{
			throw new NotImplementedException("Task.checkFlowMode: not written yet");
		}

		protected internal virtual void checkAndCommit(bool reversibleExit, char level_)
		{
			throw new NotImplementedException("Task.checkAndCommit: not written yet");
		}

		protected internal virtual bool transactionFailed(char level_)
		{
			throw new NotImplementedException("Task.transactionFailed: not written yet");
		}

		protected internal virtual StringBuilder queryTaskPath()
		{
			throw new NotImplementedException("Task.queryTaskPath: not written yet");
		}

		protected internal virtual bool inheritPropertyFromParent(int propId)
		{
			throw new NotImplementedException("Task.inheritPropertyFromParent: not written yet");
		}

		protected internal virtual String getHelpItem(int idx)
		{
			throw new NotImplementedException("Task.getHelpItem: not written yet");
		}

		/// <summary> The task's cache, emptied before a refresh goes to the server.</summary>
		internal class TaskCache
		{
			protected internal virtual void clearCache()
			{
				throw new NotImplementedException("Task.TaskCache.clearCache: not written yet");
			}
		}
	}
}
