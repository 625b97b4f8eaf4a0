/*
 * A key with its modifier (ConstInterface.MODIFIER_*), and in the keyboard map the action it is
 * tied to.
 */
using System;
using System.Collections;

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

		/// <summary> Reads the item whose tag the parser is at: <kbditm keycode="34" modifier="C" actionid="67"/>.</summary>
		protected internal virtual void fillData()
		{
			ArrayList attrs = MGData.getAttributes(clientManager.getXMLParser());
			modifier = ConstInterface.MODIFIER_NONE;
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_KEYCODE))
					keyCode = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_MODIFIER))
					modifier = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_ACTIONID))
					actionId = XMLparser.getInt(val);
				else
					clientManager.writeErrorToLog("in KeyboardItem.fillData(): unknown attribute: " + attr);
			}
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
