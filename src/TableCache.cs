/*
 * A cached table of records, registered with TableCacheManager by its unique id. Tables that share
 * a common identifier (the ident that the link sets) are versions of the same table.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class TableCache
	{
		private readonly String uniqueId;
		private String ident;
		private readonly ClientManager clientManager;

		protected internal TableCache(String tableUId, ClientManager clientManager_)
		{
			uniqueId = tableUId;
			clientManager = clientManager_;
		}

		protected internal virtual void fillData()
		{
			throw new NotImplementedException("TableCache.fillData: not written yet");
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

		protected internal virtual void sortTable(int keyIdx, char dir)
		{
			throw new NotImplementedException("TableCache.sortTable: not written yet");
		}

		protected internal virtual Record fetch(ArrayList loc)
		{
			throw new NotImplementedException("TableCache.fetch: not written yet");
		}
	}
}
