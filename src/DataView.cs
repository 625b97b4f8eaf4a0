/*
 * The records of a task: the current record (by id and by index), the record at the top of the
 * form's table, the original of the current record (kept for cancel), the record left last, the
 * modified records that go to the server, the data controls' values and the fields.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class DataView
	{
		private readonly Task task;
		private readonly ClientManager clientManager;
		private FieldsTable fieldsTab;
		private ArrayList records;
		private Record currRec;
		private int currRecIdx = int.MinValue;
		private int topRecIdx = int.MinValue;
		private int oldTopRecIdx = int.MinValue; // the top that went with the current record when it was set
		private bool topRecIdxModified;
		private Record originalRec;
		private Record prevCurrRec;
		private ArrayList modifiedRecs;
		private Hashtable dcValsCollection;
		private bool hasMainTbl;
		private bool includesFirst_;
		private bool includesLast_;

		protected internal DataView(Task task_)
		{
			task = task_;
			clientManager = task.getClientManager();
			fieldsTab = new FieldsTable();
			records = new ArrayList();
			modifiedRecs = new ArrayList();
			dcValsCollection = new Hashtable();
		}

		protected internal virtual FieldsTable getFieldsTab()
		{
			return fieldsTab;
		}

		protected internal virtual Record getCurrRec()
		{
			return currRec;
		}

		protected internal virtual int getCurrRecIdx()
		{
			return currRecIdx;
		}

		protected internal virtual int getSize()
		{
			return records.Count;
		}

		protected internal virtual bool isEmpty()
		{
			return records.Count == 0;
		}

		protected internal virtual Record getRecByIdx(int idx)
		{
			if (!recExists(idx))
				return null;
			return (Record)records[idx];
		}

		protected internal virtual bool recExists(int idx)
		{
			return idx >= 0 && idx < records.Count;
		}

		protected internal virtual bool recExistsById(int id)
		{
			return getRecIdx(id) >= 0;
		}

		private int getRecIdx(int id)
		{
			for (int i = 0; i < records.Count; i++)
				if (((Record)records[i]).getId() == id)
					return i;
			return -1;
		}

		protected internal virtual bool hasMainTable()
		{
			return hasMainTbl;
		}

		protected internal virtual bool includesFirst()
		{
			return includesFirst_;
		}

		protected internal virtual bool includesLast()
		{
			return includesLast_;
		}

		/// <summary>
		/// Makes the record at newIdx current (MG_DATAVIEW_FIRST_RECORD and MG_DATAVIEW_LAST_RECORD
		/// name the first and the last). When doSuffix is set and the current record is not to be
		/// ignored, the record suffix runs on the record left first, and the form is told so.
		/// </summary>
		/// <exception cref="RecordOutOfDataViewException">no record at newIdx, or the suffix failed</exception>
		protected internal virtual void setCurrRecByIdx(int newIdx, bool doSuffix, bool ignoreCurrRec, bool executeTriggers)
		{
			if (newIdx == ConstInterface.MG_DATAVIEW_FIRST_RECORD)
				newIdx = 0;
			else if (newIdx == ConstInterface.MG_DATAVIEW_LAST_RECORD)
				newIdx = records.Count - 1;

			if (newIdx < 0)
				throw new RecordOutOfDataViewException(RecordOutOfDataViewException.TOP);
			if (newIdx >= records.Count)
				throw new RecordOutOfDataViewException(RecordOutOfDataViewException.BOTTOM);

			Record newRec = (Record)records[newIdx];
			if (doSuffix && !ignoreCurrRec && currRec != null && newRec != currRec)
			{
				EventsManager eventsManager = clientManager.getEventsManager();
				eventsManager.handleInternalEvent(task, 1004);
				if (task.getForm() != null)
					task.getForm().setSuffixDone();
				if (eventsManager.stopExecution())
					throw new RecordOutOfDataViewException(RecordOutOfDataViewException.REC_SUFFIX_FAILED);
			}

			currRec = newRec;
			currRecIdx = newIdx;
			oldTopRecIdx = topRecIdx;
		}

		protected internal virtual void setCurrRec(int id, bool doSuffix)
		{
			int idx = getRecIdx(id);
			if (idx < 0)
				throw new ApplicationException("in DataView.setCurrRec() no record with id " + id);
			setCurrRecByIdx(idx, doSuffix, false, true);
		}

		protected internal virtual int getTopRecIdx()
		{
			return topRecIdx;
		}

		protected internal virtual void setTopRecIdx(int idx)
		{
			topRecIdx = idx;
		}

		protected internal virtual void setTopRecIdxModified(bool val)
		{
			topRecIdxModified = val;
		}

		/// <summary> Brings back the top record index that goes with the current record.</summary>
		protected internal virtual void restoreTopRecIdx()
		{
			topRecIdx = oldTopRecIdx;
		}

		/// <returns> the index the new record got, or -1 when none was added</returns>
		protected internal virtual int addRecord(bool doSuffix, bool inFront)
		{
			throw new NotImplementedException("DataView.addRecord: not written yet");
		}

		/// <summary> Removes the current record; the one after it (or the last) becomes current.</summary>
		protected internal virtual void removeCurrRec()
		{
			records.RemoveAt(currRecIdx);
			if (records.Count == 0)
			{
				currRec = null;
				currRecIdx = int.MinValue;
			}
			else
			{
				if (currRecIdx >= records.Count)
					currRecIdx = records.Count - 1;
				currRec = (Record)records[currRecIdx];
			}
		}

		protected internal virtual Record getOriginalRec()
		{
			return originalRec;
		}

		/// <summary> Keeps a copy of the current record, for cancel.</summary>
		protected internal virtual void saveOriginal()
		{
			originalRec = currRec.replicate();
		}

		protected internal virtual void cancelEdit()
		{
			throw new NotImplementedException("DataView.cancelEdit: not written yet");
		}

		protected internal virtual void cancelEdit(bool onlyCurrRec, bool keepModified)
		{
			throw new NotImplementedException("DataView.cancelEdit: not written yet");
		}

		/// <summary> The record left is the current one.</summary>
		protected internal virtual void setPrevCurrRec()
		{
			prevCurrRec = currRec;
		}

		protected internal virtual void setPrevCurrRec(Record rec)
		{
			prevCurrRec = rec;
		}

		/// <returns> the null flag ("1" or "0") and the value of the field in the record left last,
		/// or null when there is none</returns>
		protected internal virtual String[] getDitto(Field fld)
		{
			if (prevCurrRec == null)
				return null;
			int idx = fld.getId();
			return new String[]{prevCurrRec.isNull(idx) ? "1" : "0", prevCurrRec.getFieldValue(idx)};
		}

		protected internal virtual void addCurrToModified()
		{
			if (!recInModifiedTab(currRec.getId()))
				modifiedRecs.Add(currRec);
		}

		protected internal virtual bool recInModifiedTab(int id)
		{
			for (int i = 0; i < modifiedRecs.Count; i++)
				if (((Record)modifiedRecs[i]).getId() == id)
					return true;
			return false;
		}

		protected internal virtual DcValues getDcValues(int dcId)
		{
			return (DcValues)dcValsCollection[dcId];
		}

		protected internal virtual void currRecCompute(bool realOnly)
		{
			throw new NotImplementedException("DataView.currRecCompute: not written yet");
		}

		protected internal virtual void computeSubForms()
		{
			throw new NotImplementedException("DataView.computeSubForms: not written yet");
		}
	}
}
