/*
 * An operation of a handler (ConstInterface.MG_OPER_*) as the data gives it: its condition, and what
 * it works on (the expression, the field, the verify message, the event it raises, its index on the
 * server). The handler runs the blocks, loops and else branches; execute runs the other kinds.
 * ExpressionEvaluator calls the static operUpdateVectors when a vector value is assigned to a field.
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	internal class Operation
	{
		private readonly EventHandler handler;
		private readonly Task task;
		private readonly ClientManager clientManager;
		private int type;
		private YesNoExp cond = new YesNoExp(true);
		private Expression exp;
		private int fldId;
		private char mode = 'E';
		private String text;
		private char display = 'B';
		private bool wait;
		private int serverId = Int32.MinValue;
		private String frame;
		private RunTimeEvent evt;

		protected internal Operation(EventHandler handler_)
		{
			handler = handler_;
			task = handler_.getTask();
			clientManager = task.getClientManager();
		}

		/// <summary> Reads the operation whose tag the parser is at, and the event inside it.</summary>
		protected internal virtual void fillData()
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			bool hasChildren = xmlParser.getXMLdata()[xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, xmlParser.getCurrIndex()) - 1] != '/';
			ArrayList tokens = MGData.getAttributes(xmlParser);
			for (int i = 0; i < tokens.Count; i += 2)
				initElement((String)tokens[i], (String)tokens[i + 1]);
			if (!hasChildren)
				return;
			while (ConstInterface.MG_TAG_EVENT.Equals(xmlParser.getNextTag()))
			{
				evt = new RunTimeEvent(task);
				evt.fillData(task);
			}
			xmlParser.setCurrIndex2EndOfTag();
		}

		private void initElement(String attr, String val)
		{
			if (attr.Equals(ConstInterface.MG_ATTR_TYPE))
				type = XMLparser.getInt(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_CND))
				cond.setVal(task, val);
			else if (attr.Equals(ConstInterface.MG_ATTR_EXP))
				exp = task.getExpById(XMLparser.getInt(val));
			else if (attr.Equals(ConstInterface.MG_ATTR_FLD))
				fldId = XMLparser.getInt(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_MODE))
				mode = val[0];
			else if (attr.Equals(ConstInterface.MG_ATTR_TEXT))
				text = clientManager.getXMLParser().ChangeSpecial(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_DISPLAY))
				display = val[0];
			else if (attr.Equals(ConstInterface.MG_ATTR_WAIT))
				wait = val[0] == 'Y';
			else if (attr.Equals(ConstInterface.MG_ATTR_SERVER_ID))
				serverId = XMLparser.getInt(val);
			else if (attr.Equals(ConstInterface.MG_ATTR_FRAME))
				frame = val;
			else
				clientManager.writeErrorToLog("in Operation.initElement() unknown attribute: " + attr);
		}

		protected internal virtual int getType()
		{
			return type;
		}

		protected internal virtual bool getCondVal()
		{
			return cond.getVal();
		}

		/// <summary> Runs an operation that is no block, loop, else or end block, when its condition holds.</summary>
		protected internal virtual void execute(RunTimeEvent rtEvt)
		{
			if (!cond.getVal())
				return;
			EventsManager eventsManager = clientManager.getEventsManager();
			GUIManager guiManager = clientManager.getGUIManager();
			switch (type)
			{
				case ConstInterface.MG_OPER_EVALUATE:
					exp.evaluate(' ');
					break;

				case ConstInterface.MG_OPER_UPDATE:
					Field fld = task.getField(fldId);
					String val = fld.evaluate(exp);
					bool isNull = val == null;
					if (isNull)
						val = fld.getNullValue() ?? fld.getMagicDefaultValue();
					fld.setValueAndStartRcmp(val, isNull, true, true);
					fld.updateDisplay();
					break;

				case ConstInterface.MG_OPER_VERIFY:
					String msg = text;
					if (msg == null)
					{
						ExpressionEvaluator.ExpVal msgVal = exp.evaluate('A');
						msg = (msgVal == null || msgVal.isNull_) ? "" : msgVal.strVal_;
					}
					if (display == 'S')
						guiManager.writeToStatus(msg);
					else
						guiManager.writeToMessageBox(msg);
					if (mode == 'E')
						eventsManager.setStopExecution(true);
					break;

				case ConstInterface.MG_OPER_RAISE_EVENT:
					RunTimeEvent raised = new RunTimeEvent(evt, rtEvt);
					if (wait)
						eventsManager.handleEvent(raised);
					else
						eventsManager.addToTail(raised);
					break;

				case ConstInterface.MG_OPER_CALL:
				case ConstInterface.MG_OPER_SERVER:
					task.getMGData().getServerCmdsTab().addCmd(Command.createExecOperCommand(task.getTaskId(), handler.getId(), serverId,
						Int32.MinValue, null, clientManager, false));
					if (type == ConstInterface.MG_OPER_CALL)
						guiManager.openWin(task, frame, null, null, false, false);
					else
						clientManager.getServer().callAppServer(false);
					break;
			}
		}

		/// <returns> the vector to store in the field, or null when it is no whole vector of the field's cells</returns>
		internal static String operUpdateVectors(Field field, String result, Encoding encoding)
		{
			try
			{
				VectorType vec = new VectorType(result, encoding);
				if (vec.getCellsAttr() != field.getCellsType())
					return null;
				for (int i = 1; i <= vec.getVecSize(); i++)
					vec.getVecCell(i);
			}
			catch (SystemException)
			{
				return null;
			}
			return result;
		}
	}
}
