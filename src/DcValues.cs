/*
 * The values of a data control (choice list): the texts shown, the values they link to and their
 * null flags. The client manager keeps an empty one for controls whose record has no values.
 */
using System;

namespace browserClient
{
	public class DcValues
	{
		private String[] dispVals;
		private String[] linkVals;
		private bool[] nullFlags;
		private readonly ClientManager clientManager;

		protected internal DcValues(ClientManager clientManager_, bool empty)
		{
			clientManager = clientManager_;
			if (empty)
			{
				dispVals = new String[0];
				linkVals = new String[0];
				nullFlags = new bool[0];
			}
		}

		protected internal virtual String[] getDispVals()
		{
			return dispVals;
		}

		protected internal virtual String getLinkValue(int idx)
		{
			return linkVals[idx];
		}

		protected internal virtual bool isNull(int idx)
		{
			return nullFlags[idx];
		}

		// A value of the data control gives its index (0 up), one of the control's own choices
		// -(index + 1), as the page's options number them.
		internal virtual int getIndexOf(String mgVal, bool isNull, String[] ctrlLinks, NUM_TYPE[] ctrlNums)
		{
			throw new NotImplementedException("DcValues.getIndexOf: not written yet");
		}
	}
}
