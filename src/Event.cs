/*
 * An event as the application defines it: its type (ConstInterface.EVENT_TYPE_*) and what tells it
 * apart within its type (the internal event code, the key, the timer's seconds, the expression, the
 * user event, the public name, the user defined function), with the force exit of a user event.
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
		protected String publicName;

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
			publicName = evt.publicName;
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

		protected internal virtual int getSeconds()
		{
			return seconds;
		}

		protected internal virtual Expression getExpression()
		{
			return exp;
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

		/// <returns> true when evt is an event of the same type that its type tells apart the same way</returns>
		protected internal virtual bool equals(Event evt)
		{
			if (evt == null || evt.type != type)
				return false;
			switch (type)
			{
				case ConstInterface.EVENT_TYPE_INTERNAL:
					return evt.internalCode == internalCode;
				case ConstInterface.EVENT_TYPE_SYSTEM:
					return kbdItm != null && evt.kbdItm != null && kbdItm.equals(evt.kbdItm);
				case ConstInterface.EVENT_TYPE_TIMER:
					return evt.seconds == seconds;
				case ConstInterface.EVENT_TYPE_EXPRESSION:
					return evt.exp == exp;
				case ConstInterface.EVENT_TYPE_USER:
					return evt.userEvt == userEvt;
				case ConstInterface.EVENT_TYPE_PUBLIC:
					return String.Equals(evt.publicName, publicName);
				case ConstInterface.EVENT_TYPE_USER_FUNC:
					return String.Equals(evt.userDefinedFuncName, userDefinedFuncName);
				default:
					return true;
			}
		}
	}
}
