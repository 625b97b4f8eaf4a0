/*
 * A record of a data view: the values of its fields with their null flags, the data control of
 * each control, its mode (insert, update, delete or none) and its flags (new, modified, updated,
 * sent to the server, in compute).
 */
using System;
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

		protected internal virtual bool inRecompute()
		{
			return inRecompute_;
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
