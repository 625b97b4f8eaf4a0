/*
 * A handler of a task: the event it handles (on one control or on any), its condition, and the
 * operations it runs when that event happens. execute tells through RetVals whether the event goes
 * on to the next handlers and whether the handler ran (it was enabled and its condition held).
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class EventHandler
	{
		private Task task;
		private Event evt;
		private String id;
		private String ctrlName;
		private String paramAttrs;
		private YesNoExp cond = new YesNoExp(true);
		private YesNoExp enabled = new YesNoExp(true);
		private YesNoExp propagate = new YesNoExp(true);
		private ArrayList operTab = new ArrayList();

		/// <summary>
		/// Reads the handler whose tag the parser is at, a handler of task_: <handler id object cnd enabled
		/// propagate attr> with its event and its operations, object naming the control it is bound to and
		/// attr the types of its parameters.
		/// </summary>
		protected internal virtual void fillData(Task task_)
		{
			XMLparser xmlParser = task_.getClientManager().getXMLParser();
			task = task_;
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_ID))
					id = val;
				else if (attr.Equals(ConstInterface.MG_ATTR_OBJECT))
					ctrlName = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_CND))
					cond.setVal(task, val);
				else if (attr.Equals(ConstInterface.MG_ATTR_ENABLED))
					enabled.setVal(task, val);
				else if (attr.Equals(ConstInterface.MG_ATTR_PROPAGATE))
					propagate.setVal(task, val);
				else if (attr.Equals(ConstInterface.MG_ATTR_PAR_ATTRS))
					paramAttrs = val;
				else
					task.getClientManager().writeErrorToLog("There is no such attr. to <handler> tag, insert case to EventHandler.fillData for " + attr);
			}
			for (String tag = xmlParser.getNextTag(); ConstInterface.MG_TAG_EVENT.Equals(tag) || ConstInterface.MG_TAG_OPER.Equals(tag); tag = xmlParser.getNextTag())
			{
				if (tag.Equals(ConstInterface.MG_TAG_EVENT))
				{
					RunTimeEvent rtEvt = new RunTimeEvent(task);
					rtEvt.fillData(task);
					evt = rtEvt;
				}
				else
				{
					Operation oper = new Operation(this);
					oper.fillData();
					operTab.Add(oper);
				}
			}
			xmlParser.setCurrIndex2EndOfTag();
			// the control verification is raised only for a control marked as having a handler of it
			Control verified = ctrlName != null && evt.getType() == ConstInterface.EVENT_TYPE_INTERNAL && evt.getInternalCode() == 1007 && task.getForm() != null ? task.getForm().getCtrl(ctrlName) : null;
			if (verified != null)
				verified.setVerifyHandler(true);
		}

		protected internal virtual Task getTask()
		{
			return task;
		}

		protected internal virtual Event getEvent()
		{
			return evt;
		}

		protected internal virtual String getId()
		{
			return id;
		}

		/// <summary> Runs the operations when the handler is enabled and its condition (and an expression
		/// event's expression) holds.</summary>
		protected internal virtual RetVals execute(RunTimeEvent rtEvt)
		{
			EventsManager eventsManager = task.getClientManager().getEventsManager();
			RetVals retVals = new RetVals();
			retVals.propagate = true;
			retVals.enabled = enabled.getVal() && cond.getVal() && (evt.getType() != ConstInterface.EVENT_TYPE_EXPRESSION ||
				evt.getExpression() == null || DisplayConvertor.toBoolean(evt.getExpression().evaluate('L', 0, true, '0')));
			if (retVals.enabled)
			{
				execOpers(0, operTab.Count, rtEvt);
				retVals.propagate = propagate.getVal() && !eventsManager.stopExecution();
			}
			return retVals;
		}

		/// <summary> Runs the operations from idx up to end: blocks and else branches by their conditions,
		/// loops while their condition holds, with the task's loop counter counting the rounds from 1.</summary>
		private void execOpers(int idx, int end, RunTimeEvent rtEvt)
		{
			EventsManager eventsManager = task.getClientManager().getEventsManager();
			while (idx < end && !eventsManager.stopExecution())
			{
				Operation oper = getOper(idx);
				switch (oper.getType())
				{
					case ConstInterface.MG_OPER_BLOCK:
						idx = enterBranch(idx);
						break;

					case ConstInterface.MG_OPER_ELSE:
						idx = blockEnd(idx) + 1;
						break;

					case ConstInterface.MG_OPER_LOOP:
						int loopEnd = blockEnd(idx);
						int outerCounter = task.getLoopCounter();
						for (int counter = 1; !eventsManager.stopExecution(); counter++)
						{
							task.setLoopCounter(counter);
							if (!oper.getCondVal())
								break;
							execOpers(idx + 1, loopEnd, rtEvt);
						}
						task.setLoopCounter(outerCounter);
						idx = loopEnd + 1;
						break;

					case ConstInterface.MG_OPER_ENDBLOCK:
						idx++;
						break;

					default:
						oper.execute(rtEvt);
						idx++;
						break;
				}
			}
		}

		private Operation getOper(int idx)
		{
			return (Operation)operTab[idx];
		}

		/// <returns> the first operation of the branch whose condition holds, starting with the block or
		/// else at idx, or the one after the end block when none holds</returns>
		private int enterBranch(int idx)
		{
			while (!getOper(idx).getCondVal())
			{
				idx = nextSibling(idx);
				if (idx == operTab.Count || getOper(idx).getType() != ConstInterface.MG_OPER_ELSE)
					break;
			}
			return idx + 1;
		}

		/// <returns> the else or end block on the level of the block, loop or else at idx</returns>
		private int nextSibling(int idx)
		{
			int depth = 0;
			for (idx++; idx < operTab.Count; idx++)
			{
				int type = getOper(idx).getType();
				if (type == ConstInterface.MG_OPER_BLOCK || type == ConstInterface.MG_OPER_LOOP)
					depth++;
				else if (type == ConstInterface.MG_OPER_ENDBLOCK && depth-- == 0)
					break;
				else if (type == ConstInterface.MG_OPER_ELSE && depth == 0)
					break;
			}
			return idx;
		}

		/// <returns> the end block of the block, loop or else at idx</returns>
		private int blockEnd(int idx)
		{
			do
				idx = nextSibling(idx);
			while (idx < operTab.Count && getOper(idx).getType() != ConstInterface.MG_OPER_ENDBLOCK);
			return idx;
		}

		/// <returns> true when the handler is bound to the control of rtEvt and handles its event</returns>
		protected internal virtual bool isSpecificHandlerOf(RunTimeEvent rtEvt)
		{
			return ctrlName != null && rtEvt.getCtrl() != null && ctrlName.Equals(rtEvt.getCtrl().getControlName()) && handles(rtEvt);
		}

		/// <returns> true when the handler is bound to no control and handles the event of rtEvt</returns>
		protected internal virtual bool isNonSpecificHandlerOf(RunTimeEvent rtEvt)
		{
			return ctrlName == null && handles(rtEvt);
		}

		/// <returns> true for the handler's own event, and for a key that the keyboard map ties to the
		/// handler's internal event</returns>
		private bool handles(RunTimeEvent rtEvt)
		{
			if (evt.equals(rtEvt))
				return true;
			if (rtEvt.getType() != ConstInterface.EVENT_TYPE_SYSTEM || evt.getType() != ConstInterface.EVENT_TYPE_INTERNAL || rtEvt.getKbdItm() == null)
				return false;
			KeyboardMappingTable kbdMap = task.getClientManager().getMgDataTab().getMGData(0).getKbdMap();
			return kbdMap != null && kbdMap.getAction(rtEvt.getKbdItm()) == evt.getInternalCode();
		}

		/// <returns> true when the arguments fit the types of the handler's parameters, if it declares them</returns>
		protected internal virtual bool argsMatch(ExpressionEvaluator.ExpVal[] args)
		{
			if (paramAttrs == null)
				return true;
			if (args == null || args.Length != paramAttrs.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
				if (!ExpressionEvaluator.isTheSameType(paramAttrs[i], args[i].Attr_))
					return false;
			return true;
		}

		internal class RetVals
		{
			internal bool propagate;
			internal bool enabled;
		}
	}
}
