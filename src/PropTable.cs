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

		protected internal virtual void fillCSSClass(Control ctrl)
		{
			throw new NotImplementedException("PropTable.fillCSSClass: not written yet");
		}

		protected internal virtual void fillCSSStyle(Control ctrl)
		{
			throw new NotImplementedException("PropTable.fillCSSStyle: not written yet");
		}
	}
}
