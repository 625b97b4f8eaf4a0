/*
 * A record of a data view: the values of its fields with their null flags, the data control of
 * each control, its mode (insert, update, delete or none) and its flags (new, modified, updated,
 * sent to the server, in compute).
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	internal class Record
	{
		/// <summary> the flag of a field whose value changed (the one Link clears)</summary>
		internal const int FLAG_MODIFIED = 2;

		private int id;
		private char mode = ConstInterface.OP_NONE;
		private String[] fieldsData;
		private bool[] nullFlags;
		private int[] dcRefs;
		private String dbPosVal;
		private bool newRec;
		private bool modified_;
		private bool updated_;
		private bool sendToServer_;
		private bool lateCompute;
		private bool inCompute_;
		private bool inRecompute_;
		private bool forceSaveOrg;
		private int[] flags;
		/// <summary> the flags the fields have had since the history was last cleared</summary>
		private int[] flagsHistory;

		/// <summary> A new record, in the insert mode, of size fields; its choices are those of rec when given.</summary>
		protected internal Record(int id_, int size, Record rec)
		{
			id = id_;
			fieldsData = new String[size];
			nullFlags = new bool[size];
			if (rec != null && rec.dcRefs != null)
				dcRefs = (int[])rec.dcRefs.Clone();
			mode = ConstInterface.OP_INSERT;
			newRec = true;
		}

		/// <summary>
		/// Reads the rec tag at the parser's index, a record of the data (no mode and not new unless the
		/// tag says so): <rec id="1" mode="u" db_pos="p" dc_refs="0,-2"><fld val="v" null="1"/>...</rec>,
		/// one fld a field; dc_refs gives the data control of each control by its ditidx.
		/// </summary>
		protected internal virtual void fillData(ClientManager clientManager)
		{
			XMLparser xmlParser = clientManager.getXMLParser();
			ArrayList attrs = MGData.getAttributes(xmlParser);
			mode = ConstInterface.OP_NONE;
			newRec = false;
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_ID))
					id = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_MODE))
				{
					mode = val[0];
					newRec = (mode == ConstInterface.OP_INSERT);
				}
				else if (attr.Equals(ConstInterface.MG_ATTR_DBPOS))
					dbPosVal = val;
				else if (attr.Equals(ConstInterface.MG_ATTR_DC_REFS))
				{
					String[] refs = XMLparser.tokenize(val, ",");
					dcRefs = new int[refs.Length];
					for (int j = 0; j < refs.Length; j++)
						dcRefs[j] = XMLparser.getInt(refs[j]);
				}
				else
					clientManager.writeErrorToLog("There is no such attr. to <rec> tag, insert case to Record.fillData for " + attr);
			}
			for (int fld = 0; ConstInterface.MG_TAG_FLD.Equals(xmlParser.getNextTag()); fld++)
			{
				attrs = MGData.getAttributes(xmlParser);
				for (int i = 0; i < attrs.Count; i += 2)
					if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_VALUE))
						fieldsData[fld] = xmlParser.ChangeSpecial((String)attrs[i + 1]);
					else if (((String)attrs[i]).Equals(ConstInterface.MG_ATTR_NULL))
						nullFlags[fld] = XMLparser.getBoolean((String)attrs[i + 1]);
			}
			xmlParser.setCurrIndex2EndOfTag();
		}

		/// <summary>
		/// Writes a value as the server's message carries it: a number, date or time as the hex of
		/// its record form in size chars, any other value with the protocol's escapes.
		/// </summary>
		protected internal static void valToXml(StringBuilder output, String mgValue, char dataType, int debugLevel, int size)
		{
			if (dataType == 'N' || dataType == 'D' || dataType == 'T')
				output.Append(mgValue.PadRight(size, '0').Substring(0, size));
			else
				output.Append(new XMLparser(null).ChangeToSpecial(mgValue));
		}

		protected internal virtual int getId()
		{
			return id;
		}

		protected internal virtual char getMode()
		{
			return mode;
		}

		/// <summary> Sets the mode of a record that has none; clearMode comes first to change it.</summary>
		protected internal virtual void setMode(char newMode)
		{
			if (mode == ConstInterface.OP_NONE)
				mode = newMode;
		}

		protected internal virtual void clearMode()
		{
			mode = ConstInterface.OP_NONE;
		}

		/// <summary> Starts the record over in the mode given: in the insert mode it is a new record again.</summary>
		protected internal virtual void restart(char newMode)
		{
			mode = newMode;
			if (newMode == ConstInterface.OP_INSERT)
				newRec = true;
		}

		protected internal virtual bool isNewRec()
		{
			return newRec;
		}

		protected internal virtual void setNewRec()
		{
			newRec = true;
		}

		protected internal virtual void setOldRec()
		{
			newRec = false;
		}

		protected internal virtual bool modified()
		{
			return modified_;
		}

		internal void setModified()
		{
			modified_ = true;
		}

		protected internal virtual void resetModified()
		{
			modified_ = false;
		}

		/// <returns> true when the value of a field really changed</returns>
		protected internal virtual bool realModified()
		{
			for (int i = 0; flags != null && i < flags.Length; i++)
				if ((flags[i] & FLAG_MODIFIED) != 0)
					return true;
			return false;
		}

		protected internal virtual bool updated()
		{
			return updated_;
		}

		protected internal virtual void resetUpdated()
		{
			updated_ = false;
		}

		protected internal virtual bool sendToServer()
		{
			return sendToServer_;
		}

		protected internal virtual void setSendToServer(bool val)
		{
			sendToServer_ = val;
		}

		protected internal virtual void setLateCompute(bool val)
		{
			lateCompute = val;
		}

		protected internal virtual bool inCompute()
		{
			return inCompute_;
		}

		internal void setInCompute(bool val)
		{
			inCompute_ = val;
		}

		protected internal virtual bool inRecompute()
		{
			return inRecompute_;
		}

		internal void setInRecompute(bool val)
		{
			inRecompute_ = val;
		}

		protected internal virtual bool getForceSaveOrg()
		{
			return forceSaveOrg;
		}

		protected internal virtual void setForceSaveOrg(bool val)
		{
			forceSaveOrg = val;
		}

		/// <returns> the data control of the control at ditidx</returns>
		protected internal virtual int getDcId(int ditidx)
		{
			return dcRefs[ditidx];
		}

		protected internal virtual String getDbPosVal()
		{
			return dbPosVal;
		}

		protected internal virtual String getFieldValue(int fldIdx)
		{
			return fieldsData[fldIdx];
		}

		internal bool isNull(int fldIdx)
		{
			return nullFlags[fldIdx];
		}

		protected internal virtual void setFieldValue(int fldIdx, String mgVal, bool setRecordUpdated)
		{
			setFieldValue(fldIdx, mgVal, false, setRecordUpdated);
		}

		/// <summary> Sets the value and its null flag; a change flags the field modified.</summary>
		internal void setFieldValue(int fldIdx, String mgVal, bool isNull, bool setRecordUpdated)
		{
			if (isNull != nullFlags[fldIdx] || !String.Equals(mgVal, fieldsData[fldIdx]))
			{
				allocFlags();
				flags[fldIdx] |= FLAG_MODIFIED;
				flagsHistory[fldIdx] |= FLAG_MODIFIED;
			}
			fieldsData[fldIdx] = mgVal;
			nullFlags[fldIdx] = isNull;
			if (setRecordUpdated)
				updated_ = true;
		}

		/// <returns> true when the field holds the same value, or null, in both records</returns>
		protected internal virtual bool fldValsEqual(Record rec, int fldIdx)
		{
			if (isNull(fldIdx) || rec.isNull(fldIdx))
				return isNull(fldIdx) == rec.isNull(fldIdx);
			return String.Equals(getFieldValue(fldIdx), rec.getFieldValue(fldIdx));
		}

		private void allocFlags()
		{
			if (flags == null)
			{
				flags = new int[fieldsData.Length];
				flagsHistory = new int[fieldsData.Length];
			}
		}

		protected internal virtual void clearFlag(int fldIdx, int flag)
		{
			if (flags != null)
			{
				flags[fldIdx] &= ~flag;
				flagsHistory[fldIdx] &= ~flag;
			}
		}

		protected internal virtual void clearFlagsHistory()
		{
			if (flagsHistory != null)
				Array.Clear(flagsHistory, 0, flagsHistory.Length);
		}

		/// <summary> The fields modified in rec are modified in this record too.</summary>
		protected internal virtual void copyCrsrModifiedFlags(Record rec)
		{
			if (rec.flags == null)
				return;
			allocFlags();
			for (int i = 0; i < flags.Length; i++)
			{
				flags[i] |= rec.flags[i] & FLAG_MODIFIED;
				flagsHistory[i] |= rec.flagsHistory[i] & FLAG_MODIFIED;
			}
		}

		/// <returns> a copy of the record that later changes to either leave alone</returns>
		protected internal virtual Record replicate()
		{
			Record rec = (Record)MemberwiseClone();
			if (fieldsData != null)
				rec.fieldsData = (String[])fieldsData.Clone();
			if (nullFlags != null)
				rec.nullFlags = (bool[])nullFlags.Clone();
			if (dcRefs != null)
				rec.dcRefs = (int[])dcRefs.Clone();
			if (flags != null)
			{
				rec.flags = (int[])flags.Clone();
				rec.flagsHistory = (int[])flagsHistory.Clone();
			}
			return rec;
		}
	}
}
