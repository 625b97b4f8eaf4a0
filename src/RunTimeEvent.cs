/*
 * An event as it happens at run time: the event (Event) with the task and control it happened in,
 * the table line, the arguments and parameters it carries, the main program that created it and the
 * flags that steer its handling (quit, forced delete, immediate, reversible exit, real refresh).
 */
using System;
using System.Collections;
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

		/// <summary>
		/// Reads the event whose tag the parser is at: <event type internalevent keycode modifier seconds
		/// exp user force_exit name returnexp taskid/>; its expression is one of task_, its user event one
		/// of the window's user events (by place), taskid sets its task.
		/// </summary>
		protected internal virtual void fillData(Task task_)
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			int keyCode = 0;
			char modifier = ConstInterface.MODIFIER_NONE;
			if (task_ != null)
				task = task_;
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_TYPE))
					type = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_INTERNALEVENT))
					internalCode = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_KEYCODE))
					keyCode = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_MODIFIER))
					modifier = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_SECONDS))
					seconds = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_EXP))
					exp = task.getExpById(XMLparser.getInt(val));
				else if (attr.Equals(ConstInterface.MG_ATTR_USER))
					userEvt = task.getMGData().getUserEvent(XMLparser.getInt(val));
				else if (attr.Equals(ConstInterface.MG_ATTR_FORCE_EXIT))
					forceExit_ = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_NAME))
					userDefinedFuncName = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_TAG_USR_DEF_FUC_RET_EXP_ID))
					userDefinedFuncRetExp = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_TASKID))
					task = clientManager.getMgDataTab().getTaskByID(val);
				else
					clientManager.writeErrorToLog("There is no such attr. to <event> tag, insert case to RunTimeEvent.fillData for " + attr);
			}
			if (type == ConstInterface.EVENT_TYPE_SYSTEM)
				kbdItm = new KeyboardItem(keyCode, modifier, clientManager);
		}

		/// <summary> Writes the event into the message to the server, in the form fillData reads.</summary>
		protected internal virtual void buildXML(StringBuilder message)
		{
			message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_EVENT);
			Command.appendAttr(message, ConstInterface.MG_ATTR_TYPE, "" + type);
			switch (type)
			{
				case ConstInterface.EVENT_TYPE_INTERNAL:
					Command.appendAttr(message, ConstInterface.MG_ATTR_INTERNALEVENT, "" + internalCode);
					break;
				case ConstInterface.EVENT_TYPE_SYSTEM:
					Command.appendAttr(message, ConstInterface.MG_ATTR_KEYCODE, "" + kbdItm.getKeyCode());
					if (kbdItm.getModifier() != ConstInterface.MODIFIER_NONE)
						Command.appendAttr(message, ConstInterface.MG_ATTR_MODIFIER, "" + kbdItm.getModifier());
					break;
				case ConstInterface.EVENT_TYPE_TIMER:
					Command.appendAttr(message, ConstInterface.MG_ATTR_SECONDS, "" + seconds);
					break;
				case ConstInterface.EVENT_TYPE_EXPRESSION:
					Command.appendAttr(message, ConstInterface.MG_ATTR_EXP, "" + exp.getId());
					break;
				case ConstInterface.EVENT_TYPE_USER:
					Command.appendAttr(message, ConstInterface.MG_ATTR_USER, "" + task.getMGData().getUserEventIdx(userEvt));
					break;
				case ConstInterface.EVENT_TYPE_USER_FUNC:
					Command.appendAttr(message, ConstInterface.MG_ATTR_NAME, clientManager.getXMLParser().ChangeToSpecial(userDefinedFuncName));
					Command.appendAttr(message, ConstInterface.MG_TAG_USR_DEF_FUC_RET_EXP_ID, "" + userDefinedFuncRetExp);
					break;
			}
			if (task != null)
				Command.appendAttr(message, ConstInterface.MG_ATTR_TASKID, task.getTaskId());
			message.Append(ConstInterface.TAG_TERM);
		}

		/// <returns> the break level of the event (ConstInterface.BRK_LEVEL_*): a task, record or control
		/// level for the internal events of a task's levels, else the handler level of its type; unless
		/// realOnly, a control level is followed by a space and the control's name</returns>
		protected internal virtual String getBrkLevel(bool realOnly)
		{
			String level;
			switch (type)
			{
				case ConstInterface.EVENT_TYPE_INTERNAL:
					switch (internalCode)
					{
						case 1001: return ConstInterface.BRK_LEVEL_TASK_PREFIX;
						case 1002: return ConstInterface.BRK_LEVEL_TASK_SUFFIX;
						case 1003: return ConstInterface.BRK_LEVEL_REC_PREFIX;
						case 1004: return ConstInterface.BRK_LEVEL_REC_SUFFIX;
						case 1005: level = ConstInterface.BRK_LEVEL_CTRL_PREFIX; break;
						case 1006: level = ConstInterface.BRK_LEVEL_CTRL_SUFFIX; break;
						case 1007: level = ConstInterface.BRK_LEVEL_CTRL_VERIFICATION; break;
						case 1008: return ConstInterface.BRK_LEVEL_VARIABLE;
						default: return ConstInterface.BRK_LEVEL_HANDLER_INTERNAL;
					}
					return (realOnly || ctrl == null) ? level : level + " " + ctrl.getName();
				case ConstInterface.EVENT_TYPE_SYSTEM: return ConstInterface.BRK_LEVEL_HANDLER_SYSTEM;
				case ConstInterface.EVENT_TYPE_TIMER: return ConstInterface.BRK_LEVEL_HANDLER_TIMER;
				case ConstInterface.EVENT_TYPE_EXPRESSION: return ConstInterface.BRK_LEVEL_HANDLER_EXPRESSION;
				case ConstInterface.EVENT_TYPE_USER_FUNC: return ConstInterface.BRK_LEVEL_USER_FUNCTION;
				default: return ConstInterface.BRK_LEVEL_HANDLER_USER;
			}
		}

		/// <returns> true for the tab key, alone or with shift</returns>
		protected internal virtual bool isTabMovement()
		{
			return type == ConstInterface.EVENT_TYPE_SYSTEM && kbdItm != null && kbdItm.getKeyCode() == ConstInterface.KEY_TAB &&
				(kbdItm.getModifier() == ConstInterface.MODIFIER_NONE || kbdItm.getModifier() == ConstInterface.MODIFIER_SHIFT);
		}

		/// <summary> The event carries the public name of the task it is raised in.</summary>
		protected internal virtual void setPublicName()
		{
			publicName = (task == null) ? null : task.getPublicName();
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
