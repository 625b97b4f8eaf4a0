/*
 * The components' main programs, each given by its control index (ctl_idx), in the order of the
 * data: <compmainprg ctl_idx="0,1"/>.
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

		/// <summary> Reads the compmainprg tag at the parser's index.</summary>
		protected internal virtual void fillData(ClientManager clientManager)
		{
			ArrayList attrs = MGData.getAttributes(clientManager.getXMLParser());
			for (int i = 0; i < attrs.Count; i += 2)
				if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_CTL_IDX))
					foreach (String ctlIdx in XMLparser.tokenize((String)attrs[i + 1], ","))
						ctlIdxTab.Add(XMLparser.getInt(ctlIdx));
				else
					clientManager.writeErrorToLog("in CompMainPrgTable.fillData(): unknown attribute: " + attrs[i]);
		}
	}
}
