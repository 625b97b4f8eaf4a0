/*
 * The properties of a form or of a control, in the order of the data, found by place or by id.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class PropTable
	{
		private ArrayList props;
		private readonly ClientManager clientManager;

		protected internal PropTable(ClientManager clientManager_)
		{
			clientManager = clientManager_;
			props = new ArrayList();
		}

		/// <summary> Reads the property whose tag the parser is at and adds it to the table.</summary>
		protected internal virtual void fillData(Object parentRef, char parType, Task task)
		{
			Property prop = new Property(clientManager);
			prop.fillData(parentRef, parType, task);
			props.Add(prop);
		}

		protected internal virtual int getSize()
		{
			return props.Count;
		}

		protected internal virtual Property getProp(int idx)
		{
			return (Property)props[idx];
		}

		/// <returns> the property with the id, or null when there is none</returns>
		protected internal virtual Property getPropById(int id)
		{
			for (int i = 0; i < props.Count; i++)
			{
				Property prop = (Property)props[i];
				if (prop.getID() == id)
					return prop;
			}
			return null;
		}

		protected internal virtual void refreshDisplay(bool forceRefresh, bool repeatableOnly)
		{
			for (int i = 0; i < props.Count; i++)
				((Property)props[i]).refreshDisplay(forceRefresh);
		}

		/// <summary> A control with state classes but no default class (261) gets the class of its page element as that default.</summary>
		protected internal virtual void fillCSSClass(Control ctrl)
		{
			if (getPropById(261) == null)
				props.Add(new Property(261, ctrl, Property.PARENT_TYPE_CONTROL, clientManager.getGUIManager().getCurrClass(ctrl), clientManager));
		}

		/// <summary>
		/// The style of the control's page element goes before the styles of each of its style properties;
		/// without a default style (264) that style alone is the default.
		/// </summary>
		protected internal virtual void fillCSSStyle(Control ctrl)
		{
			String style = clientManager.getGUIManager().getCurrStyle(ctrl);
			if (getPropById(264) == null)
				props.Add(new Property(264, ctrl, Property.PARENT_TYPE_CONTROL, style, clientManager));
			for (int id = 264; id <= 266; id++)
			{
				Property prop = getPropById(id);
				if (prop != null)
					prop.setExternalStyle(style);
			}
		}
	}
}
