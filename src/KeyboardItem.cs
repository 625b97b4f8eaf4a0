/*
 * A key with its modifier (ConstInterface.MODIFIER_*), and in the keyboard map the action it is
 * tied to.
 */
using System;

namespace browserClient
{
	internal class KeyboardItem
	{
		private readonly ClientManager clientManager;
		private int keyCode;
		private char modifier;
		private int actionId;

		protected internal KeyboardItem(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal KeyboardItem(int keyCode_, char modifier_, ClientManager clientManager_)
		{
			keyCode = keyCode_;
			modifier = modifier_;
			clientManager = clientManager_;
		}

		/// <summary> Reads the item whose tag the parser is at.</summary>
		protected internal virtual void fillData()
		{
			throw new NotImplementedException("KeyboardItem.fillData: not written yet");
		}

		protected internal virtual int getKeyCode()
		{
			return keyCode;
		}

		protected internal virtual char getModifier()
		{
			return modifier;
		}

		protected internal virtual int getAction()
		{
			return actionId;
		}

		/// <returns> true when kbdItm is the same key with the same modifier</returns>
		protected internal virtual bool equals(KeyboardItem kbdItm)
		{
			return keyCode == kbdItm.keyCode && modifier == kbdItm.modifier;
		}
	}
}
