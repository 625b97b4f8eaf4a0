/*
 * An event as it happens at run time: the event (Event) with the task and control it happened in,
 * the table line, the arguments and parameters it carries, the main program that created it and the
 * flags that steer its handling (quit, forced delete, immediate, reversible exit, real refresh).
 */
using System;
using System.Text;

namespace browserClient
{
	internal class RunTimeEvent : Event
	{
		private Task task;
		private Control ctrl;
		private int lineInTable = Int32.MinValue;
		private ArgumentsList argList;
		private String[] paramVals;
		private Task mainPrgCreator;
		private int timerWndNum;
		private bool quit;
		private bool forceDel;
		private bool immediate;
		private bool reversibleExit_ = true;
		private bool isRealRefresh = true;

		protected internal RunTimeEvent(Task task_)
		{
			task = task_;
			clientManager = task_.getClientManager();
		}

		protected internal RunTimeEvent(Control ctrl_, ClientManager clientManager_)
		{
			ctrl = ctrl_;
			task = (ctrl_ == null) ? null : ctrl_.getTask();
			clientManager = clientManager_;
		}

		protected internal RunTimeEvent(Control ctrl_, int line, ClientManager clientManager_) : this(ctrl_, clientManager_)
		{
			lineInTable = line;
		}

		/// <summary> The event evt happening where rtEvt happened, with rtEvt's arguments and flags.</summary>
		protected internal RunTimeEvent(Event evt, RunTimeEvent rtEvt) : base(evt)
		{
			clientManager = rtEvt.clientManager;
			task = rtEvt.task;
			ctrl = rtEvt.ctrl;
			lineInTable = rtEvt.lineInTable;
			argList = rtEvt.argList;
			paramVals = rtEvt.paramVals;
			mainPrgCreator = rtEvt.mainPrgCreator;
			timerWndNum = rtEvt.timerWndNum;
			quit = rtEvt.quit;
			forceDel = rtEvt.forceDel;
			immediate = rtEvt.immediate;
			reversibleExit_ = rtEvt.reversibleExit_;
			isRealRefresh = rtEvt.isRealRefresh;
		}

		/// <summary> Reads the event whose tag the parser is at.</summary>
		protected internal virtual void fillData(Task task_)
		{
			throw new NotImplementedException("RunTimeEvent.fillData: not written yet");
		}

		protected internal virtual void buildXML(StringBuilder message)
		{
			throw new NotImplementedException("RunTimeEvent.buildXML: not written yet");
		}

		protected internal virtual String getBrkLevel(bool realOnly)
		{
			throw new NotImplementedException("RunTimeEvent.getBrkLevel: not written yet");
		}

		protected internal virtual bool isTabMovement()
		{
			throw new NotImplementedException("RunTimeEvent.isTabMovement: not written yet");
		}

		protected internal virtual void setPublicName()
		{
			throw new NotImplementedException("RunTimeEvent.setPublicName: not written yet");
		}

		protected internal virtual Task getTask()
		{
			return task;
		}

		protected internal virtual void setTask(Task task_)
		{
			task = task_;
		}

		protected internal virtual Control getCtrl()
		{
			return ctrl;
		}

		protected internal virtual void setCtrl(Control ctrl_)
		{
			ctrl = ctrl_;
		}

		protected internal virtual int getLineInTable()
		{
			return lineInTable;
		}

		protected internal virtual void setArgList(ArgumentsList argList_)
		{
			argList = argList_;
		}

		protected internal virtual void setParamVals(String[] paramVals_)
		{
			paramVals = paramVals_;
		}

		protected internal virtual void setMainPrgCreator(Task mainPrgCreator_)
		{
			mainPrgCreator = mainPrgCreator_;
		}

		protected internal virtual void setTimer(int seconds_, int wndNum)
		{
			type = ConstInterface.EVENT_TYPE_TIMER;
			seconds = seconds_;
			timerWndNum = wndNum;
		}

		protected internal virtual bool isQuit()
		{
			return quit;
		}

		protected internal virtual void setQuit(bool quit_)
		{
			quit = quit_;
		}

		protected internal virtual bool inForceDel()
		{
			return forceDel;
		}

		protected internal virtual void setInForceDel()
		{
			forceDel = true;
		}

		protected internal virtual bool isImmediate()
		{
			return immediate;
		}

		protected internal virtual bool reversibleExit()
		{
			return reversibleExit_;
		}

		protected internal virtual void setNonReversibleExit()
		{
			reversibleExit_ = false;
		}

		protected internal virtual bool getRefreshType()
		{
			return isRealRefresh;
		}

		protected internal virtual void setIsRealRefresh(bool isRealRefresh_)
		{
			isRealRefresh = isRealRefresh_;
		}
	}
}
