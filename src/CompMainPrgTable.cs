/*
 * The components' main programs, each given by its control index (ctl_idx), in the order of the
 * data.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class CompMainPrgTable
	{
		private ArrayList ctlIdxTab;

		protected internal CompMainPrgTable()
		{
			ctlIdxTab = new ArrayList();
		}

		protected internal virtual int getCtlIdx(int idx)
		{
			return (int)ctlIdxTab[idx];
		}
	}
}
