/*
 * The values of a data control (choice list): the texts shown, the values they link to and their
 * null flags. The client manager keeps an empty one for controls whose record has no values. In the
 * data: <dc_vals id="0" disp="a,b" linked="1,2" nulls="0,0"/>.
 */
using System;
using System.Collections;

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

		/// <summary> Reads the dc_vals tag at the parser's index into an empty DcValues.</summary>
		/// <returns> its id</returns>
		internal int fillData()
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			int id = 0;
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i];
				String[] items = ((String)attrs[i + 1]).Split(',');
				for (int j = 0; j < items.Length; j++)
					items[j] = xmlParser.ChangeSpecial(items[j]);
				if (attr.Equals(ConstInterface.MG_ATTR_ID))
					id = XMLparser.getInt(items[0]);
				else if (attr.Equals(ConstInterface.MG_ATTR_DISP))
					dispVals = items;
				else if (attr.Equals(ConstInterface.MG_ATTR_LINKED))
					linkVals = items;
				else if (attr.Equals(ConstInterface.MG_ATTR_NULLS))
				{
					nullFlags = new bool[items.Length];
					for (int j = 0; j < items.Length; j++)
						nullFlags[j] = XMLparser.getBoolean(items[j]);
				}
				else
					clientManager.writeErrorToLog("in DcValues.fillData(): unknown attribute: " + attr);
			}
			if (nullFlags.Length < linkVals.Length)
				nullFlags = new bool[linkVals.Length];
			return id;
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

		/// <summary>
		/// The option of a value, as the page's options number them: one of the control's own choices
		/// -(index + 1), one of the data control's its index (0 up); a null value is the data control's
		/// null entry. Numbers compare by value (ctrlNums), other values without trailing blanks.
		/// </summary>
		/// <returns> the option, or Int32.MinValue when no option has the value</returns>
		internal virtual int getIndexOf(String mgVal, bool isNull, String[] ctrlLinks, NUM_TYPE[] ctrlNums)
		{
			NUM_TYPE num = null;
			if (ctrlNums != null && mgVal != null && !isNull)
				num = new NUM_TYPE(mgVal, clientManager);
			for (int i = 0; !isNull && ctrlLinks != null && i < ctrlLinks.Length; i++)
				if (num != null ? NUM_TYPE.num_cmp(num, ctrlNums[i]) == 0 : String.Equals(XMLparser.rtrim(ctrlLinks[i]), XMLparser.rtrim(mgVal)))
					return -(i + 1);
			for (int i = 0; linkVals != null && i < linkVals.Length; i++)
				if (isNull ? nullFlags[i] : !nullFlags[i] && (num != null ? NUM_TYPE.num_cmp(num, new NUM_TYPE(linkVals[i], clientManager)) == 0 : String.Equals(XMLparser.rtrim(linkVals[i]), XMLparser.rtrim(mgVal))))
					return i;
			return Int32.MinValue;
		}
	}
}
