/*
 * An event as the application defines it: its type (ConstInterface.EVENT_TYPE_*) and what tells it
 * apart within its type (the internal event code, the key, the timer's seconds, the expression, the
 * user event, the user defined function), with the force exit of a user event.
 */
using System;

namespace browserClient
{
	internal class Event
	{
		internal Event userEvt;
		protected ClientManager clientManager;
		protected char type = ConstInterface.EVENT_TYPE_NOTINITED;
		protected int internalCode;
		protected KeyboardItem kbdItm;
		protected int seconds;
		protected Expression exp;
		protected char forceExit_;
		protected String userDefinedFuncName;
		protected int userDefinedFuncRetExp;

		protected internal Event()
		{
		}

		/// <summary> A copy of evt's definition.</summary>
		protected internal Event(Event evt)
		{
			userEvt = evt.userEvt;
			clientManager = evt.clientManager;
			type = evt.type;
			internalCode = evt.internalCode;
			kbdItm = evt.kbdItm;
			seconds = evt.seconds;
			exp = evt.exp;
			forceExit_ = evt.forceExit_;
			userDefinedFuncName = evt.userDefinedFuncName;
			userDefinedFuncRetExp = evt.userDefinedFuncRetExp;
		}

		protected internal virtual char getType()
		{
			return type;
		}

		protected internal virtual void setType(char type_)
		{
			type = type_;
		}

		protected internal virtual int getInternalCode()
		{
			return internalCode;
		}

		protected internal virtual void setInternal(int code)
		{
			type = ConstInterface.EVENT_TYPE_INTERNAL;
			internalCode = code;
		}

		protected internal virtual KeyboardItem getKbdItm()
		{
			return kbdItm;
		}

		protected internal virtual void setSystem(KeyboardItem kbdItm_)
		{
			type = ConstInterface.EVENT_TYPE_SYSTEM;
			kbdItm = kbdItm_;
		}

		protected internal virtual void setExpression(Expression exp_)
		{
			type = ConstInterface.EVENT_TYPE_EXPRESSION;
			exp = exp_;
		}

		protected internal virtual Event getUserEvent()
		{
			return userEvt;
		}

		protected internal virtual char forceExit()
		{
			return forceExit_;
		}

		protected internal virtual void setUserDefinedFuncName(String name)
		{
			userDefinedFuncName = name;
		}

		protected internal virtual int getUserDefinedFuncRetExp()
		{
			return userDefinedFuncRetExp;
		}

		protected internal virtual bool equals(Event evt)
		{
			throw new NotImplementedException("Event.equals: not written yet");
		}
	}
}
