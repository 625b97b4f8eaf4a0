/*
 * A cached table of records, registered with TableCacheManager by its unique id. Tables that share
 * a common identifier (the ident that the link sets) are versions of the same table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace browserClient
{
	internal class TableCache
	{
		private readonly String uniqueId;
		private String ident;
		private readonly ClientManager clientManager;
		private readonly ArrayList colTypes = new ArrayList(); // the data type (char) of each column, by its id
		private readonly ArrayList records = new ArrayList(); // the records (Record), in the order of the data
		private bool loaded;
		private ArrayList sorted; // the records in the order of the last sort
		private int sortKey;
		private char sortDir;

		protected internal TableCache(String tableUId, ClientManager clientManager_)
		{
			uniqueId = tableUId;
			clientManager = clientManager_;
		}

		/// <summary>
		/// Reads the table from the parser's index: <cachedTable id tid><column id type/>...
		/// <records><rec ...>...</rec>...</records></cachedTable>, its records as a data view's.
		/// </summary>
		protected internal virtual void fillData()
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
				if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_IDENT))
					ident = (String)attrs[i + 1];
			while (ConstInterface.MG_TAG_COLUMN.Equals(xmlParser.getNextTag()))
			{
				attrs = MGData.getAttributes(xmlParser);
				for (int i = 0; i < attrs.Count; i += 2)
					if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_TYPE))
						colTypes.Add(((String)attrs[i + 1])[0]);
			}
			xmlParser.setCurrIndex2EndOfTag();
			while (ConstInterface.MG_TAG_REC.Equals(xmlParser.getNextTag()))
			{
				Record rec = new Record(0, colTypes.Count, null);
				rec.fillData(clientManager);
				records.Add(rec);
			}
			xmlParser.setCurrIndex2EndOfTag();
			xmlParser.setCurrIndex2EndOfTag();
			loaded = true;
		}

		protected internal virtual String getTableUniqueId()
		{
			return uniqueId;
		}

		protected internal virtual String getTableCommonIdentifier()
		{
			return ident;
		}

		protected internal virtual void setTableIdent(String tableIdent)
		{
			ident = tableIdent;
		}

		/// <summary>
		/// Orders the records by the column keyIdx (-1: the data's order), descending for dir 'D'; the
		/// table is read from the page the first time it is used.
		/// </summary>
		protected internal virtual void sortTable(int keyIdx, char dir)
		{
			if (!loaded)
				clientManager.getTableCacheManager().loadTable(uniqueId);
			if (sorted != null && keyIdx == sortKey && dir == sortDir)
				return;
			IEnumerable<Record> recs = records.Cast<Record>();
			if (keyIdx >= 0)
			{
				char type = (char)colTypes[keyIdx];
				Comparer<Record> cmp = Comparer<Record>.Create((a, b) => Range.compare(type, a.getFieldValue(keyIdx), b.getFieldValue(keyIdx), clientManager));
				recs = (dir == 'D' ? recs.OrderByDescending(r => r, cmp) : recs.OrderBy(r => r, cmp));
			}
			else if (dir == 'D')
				recs = recs.Reverse();
			sorted = new ArrayList(recs.ToArray());
			sortKey = keyIdx;
			sortDir = dir;
		}

		/// <returns> the first record, in the order of the last sort, that lies in all the ranges of loc, or null</returns>
		protected internal virtual Record fetch(ArrayList loc)
		{
			foreach (Record rec in sorted)
			{
				bool found = true;
				for (int i = 0; i < loc.Count && found; i++)
					found = ((Range)loc[i]).inRange(rec);
				if (found)
					return rec;
			}
			return null;
		}
	}
}
