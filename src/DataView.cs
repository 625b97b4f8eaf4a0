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

		/// <summary>
		/// Reads the dataview tag at the parser's index: <dataview curr_rec include_first include_last
		/// has_main_tbl> with the data controls' values (dc_vals) and the records (rec), which take the
		/// place of those the view had. The record curr_rec, or else the first, becomes current.
		/// </summary>
		protected internal virtual void fillData()
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			int currRecId = int.MinValue;
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_CURR_REC))
					currRecId = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_INCLUDE_FIRST))
					includesFirst_ = XMLparser.getBoolean(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_INCLUDE_LAST))
					includesLast_ = XMLparser.getBoolean(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_HAS_MAIN_TBL))
					hasMainTbl = XMLparser.getBoolean(val);
				else
					clientManager.writeErrorToLog("There is no such attr. to <dataview> tag, insert case to DataView.fillData for " + attr);
			}
			records.Clear();
			currRec = null;
			currRecIdx = int.MinValue;
			for (String tag = xmlParser.getNextTag(); ConstInterface.MG_TAG_DC_VALS.Equals(tag) || ConstInterface.MG_TAG_REC.Equals(tag); tag = xmlParser.getNextTag())
			{
				if (tag.Equals(ConstInterface.MG_TAG_DC_VALS))
				{
					DcValues dcVals = new DcValues(clientManager, true);
					dcValsCollection[dcVals.fillData()] = dcVals;
				}
				else
				{
					Record rec = new Record(0, fieldsTab.getSize(), null);
					rec.fillData(clientManager);
					records.Add(rec);
				}
			}
			xmlParser.setCurrIndex2EndOfTag();
			if (records.Count > 0)
				setCurrRecByIdx(currRecId == int.MinValue ? 0 : getRecIdx(currRecId), false, true, false);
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
		/// ignored, the record suffix runs on the record left first, and the form is told so; a task
		/// in create mode that moves so to a record of its data goes into modify mode.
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
				if (task.getMode() == ConstInterface.TASK_MODE_CREATE && !newRec.isNewRec())
					task.setProp(197, ConstInterface.TASK_MODE_MODIFY);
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

		/// <summary>
		/// Adds a new record after the current one (in front of it when inFront) and makes it
		/// current, the suffix of the record left running first when doSuffix. Its fields take their
		/// defaults and then their init expressions.
		/// </summary>
		/// <returns> the index the new record got, or -1 when none was added</returns>
		protected internal virtual int addRecord(bool doSuffix, bool inFront)
		{
			int newId = -1;
			for (int i = 0; i < records.Count; i++)
				newId = Math.Min(newId, ((Record)records[i]).getId() - 1);
			Record rec = new Record(newId, fieldsTab.getSize(), currRec);
			for (int i = 0; fieldsTab.getField(i) != null; i++)
			{
				Field fld = fieldsTab.getField(i);
				rec.setFieldValue(i, fld.getDefaultValue() ?? fld.getMagicDefaultValue(), fld.isNullDefault(), false);
				rec.clearFlag(i, Record.FLAG_MODIFIED);
			}

			int newIdx = (currRec == null ? 0 : (inFront ? currRecIdx : currRecIdx + 1));
			records.Insert(newIdx, rec);
			if (currRec != null && newIdx <= currRecIdx)
				currRecIdx++;
			try
			{
				setCurrRecByIdx(newIdx, doSuffix, false, true);
			}
			catch (RecordOutOfDataViewException)
			{
				records.Remove(rec);
				if (currRec != null && newIdx <= currRecIdx)
					currRecIdx--;
				return -1;
			}
			currRecCompute(false);
			return newIdx;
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
			cancelEdit(false, false);
		}

		/// <summary>
		/// Cancels the edit of the current record: a new record is removed, another gets back the
		/// values of its original. Unless onlyCurrRec it also leaves the modified records; unless
		/// keepModified it is no longer modified.
		/// </summary>
		protected internal virtual void cancelEdit(bool onlyCurrRec, bool keepModified)
		{
			if (!onlyCurrRec)
				modifiedRecs.Remove(currRec);
			if (currRec.isNewRec())
			{
				removeCurrRec();
				return;
			}
			for (int i = 0; fieldsTab.getField(i) != null; i++)
			{
				currRec.setFieldValue(i, originalRec.getFieldValue(i), originalRec.isNull(i), false);
				currRec.clearFlag(i, Record.FLAG_MODIFIED);
			}
			if (!keepModified)
				currRec.resetModified();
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

		/// <summary>
		/// Writes the modified records into the message to the server, in the form of the data's
		/// records with their modes, and empties the modified records; a record sent has no mode.
		/// </summary>
		protected internal virtual void buildXML(System.Text.StringBuilder message)
		{
			if (modifiedRecs.Count == 0)
				return;
			Environment environment = clientManager.getEnvironment();
			message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_DATAVIEW + " " + ConstInterface.MG_ATTR_TASKID + "=\"" + task.getTaskId() + "\"" + ConstInterface.TAG_CLOSE);
			for (int i = 0; i < modifiedRecs.Count; i++)
			{
				Record rec = (Record)modifiedRecs[i];
				message.Append("\n" + ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_REC + " " + ConstInterface.MG_ATTR_ID + "=\"" + rec.getId() + "\"");
				if (rec.getMode() != ConstInterface.OP_NONE)
					message.Append(" " + ConstInterface.MG_ATTR_MODE + "=\"" + rec.getMode() + "\"");
				message.Append(ConstInterface.TAG_CLOSE);
				for (int j = 0; fieldsTab.getField(j) != null; j++)
				{
					message.Append(ConstInterface.TAG_OPEN + ConstInterface.MG_TAG_FLD + " " + ConstInterface.MG_ATTR_VALUE + "=\"");
					if (rec.getFieldValue(j) != null)
						Record.valToXml(message, rec.getFieldValue(j), fieldsTab.getField(j).getType(), environment.getDebugLevel(), environment.getSignificantNumSize() * 2);
					message.Append("\"" + (rec.isNull(j) ? " " + ConstInterface.MG_ATTR_NULL + "=\"1\"" : "") + ConstInterface.TAG_TERM);
				}
				message.Append("</" + ConstInterface.MG_TAG_REC + ConstInterface.TAG_CLOSE);
				rec.clearMode();
			}
			message.Append("\n</" + ConstInterface.MG_TAG_DATAVIEW + ConstInterface.TAG_CLOSE);
			modifiedRecs.Clear();
		}

		protected internal virtual DcValues getDcValues(int dcId)
		{
			return (DcValues)dcValsCollection[dcId];
		}

		/// <summary>
		/// Computes the current record: its fields with init expressions take their values; with
		/// realOnly the fields of the table keep theirs and only the virtual ones are computed.
		/// </summary>
		protected internal virtual void currRecCompute(bool realOnly)
		{
			currRec.setInCompute(true);
			try
			{
				for (int i = 0; fieldsTab.getField(i) != null; i++)
					if (!realOnly || fieldsTab.getField(i).isVirtual())
						fieldsTab.getField(i).compute();
			}
			finally
			{
				currRec.setInCompute(false);
			}
		}

		/// <summary> Computes the current records of the tasks in the form's subforms and shows them.</summary>
		protected internal virtual void computeSubForms()
		{
			Form form = task.getForm();
			for (int i = 0; form != null && form.getCtrl(i) != null; i++)
			{
				Task subTask = form.getCtrl(i).isSubform() ? form.getCtrl(i).getSubformTask() : null;
				if (subTask != null && subTask.getDataView().getCurrRec() != null)
				{
					subTask.getDataView().currRecCompute(true);
					subTask.getForm().refreshDisplay('C');
				}
			}
		}
	}
}
