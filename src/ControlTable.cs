/*
 * A table of controls: the controls of a form in the order of the data (a control's place is its
 * ditidx), or the last focused control of each window, by window number.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class ControlTable
	{
		private ArrayList controls;
		private readonly ClientManager clientManager;

		protected internal ControlTable(ClientManager clientManager_)
		{
			clientManager = clientManager_;
			controls = new ArrayList();
		}

		/// <summary> Reads the control whose tag the parser is at and adds it to the table.</summary>
		protected internal virtual void fillData(Task task)
		{
			Control ctrl = new Control(clientManager);
			ctrl.fillData(task, controls.Count);
			controls.Add(ctrl);
		}

		protected internal virtual int getSize()
		{
			return controls.Count;
		}

		/// <returns> the control at idx, or null when there is none</returns>
		protected internal virtual Control getCtrl(int idx)
		{
			if (idx < 0 || idx >= controls.Count)
				return null;
			return (Control)controls[idx];
		}

		protected internal virtual Control getCtrl(String ctrlName)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				Control ctrl = (Control)controls[i];
				if (ctrl != null && ctrlName.Equals(ctrl.getControlName()))
					return ctrl;
			}
			return null;
		}

		protected internal virtual int getControlIdx(Control ctrl, bool exact)
		{
			return controls.IndexOf(ctrl);
		}

		/// <returns> the first control that lies in the table control</returns>
		protected internal virtual Control getControlFromTable(Control table)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				Control ctrl = (Control)controls[i];
				if (ctrl.getParentTable() == table)
					return ctrl;
			}
			return null;
		}

		/// <summary> Puts ctrl at idx, growing the table with empty places as needed.</summary>
		protected internal virtual void setControlAt(Control ctrl, int idx)
		{
			while (controls.Count <= idx)
				controls.Add(null);
			controls[idx] = ctrl;
		}

		/// <summary> Empties the place idx; the places after it keep their numbers.</summary>
		protected internal virtual void deleteControlAt(int idx)
		{
			if (idx >= 0 && idx < controls.Count)
				controls[idx] = null;
		}
	}
}
