/*
 * The fields of a task's data view, in the order of the data: <dvheader><fldh .../>...</dvheader>.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class FieldsTable
	{
		private ArrayList fields;

		protected internal FieldsTable()
		{
			fields = new ArrayList();
		}

		protected internal virtual int getSize()
		{
			return fields.Count;
		}

		/// <returns> the field with the id (its place in the table), or null when there is none</returns>
		protected internal virtual Field getField(int id)
		{
			if (id < 0 || id >= fields.Count)
				return null;
			return (Field)fields[id];
		}

		/// <summary> Reads the dvheader tag at the parser's index, the fields of task.</summary>
		protected internal virtual void fillData(Task task)
		{
			XMLparser xmlParser = task.getClientManager().getXMLParser();
			xmlParser.setCurrIndex2EndOfTag();
			while (ConstInterface.MG_TAG_FLDH.Equals(xmlParser.getNextTag()))
			{
				Field fld = new Field();
				fld.fillData(task, fields.Count);
				fields.Add(fld);
			}
			xmlParser.setCurrIndex2EndOfTag();
		}

		/// <returns> the fields that the link fills</returns>
		protected internal virtual ArrayList getLinkFileds(int linkId)
		{
			ArrayList linkFlds = new ArrayList();
			for (int i = 0; i < fields.Count; i++)
			{
				Field fld = (Field)fields[i];
				if (fld.getLinkId() == linkId)
					linkFlds.Add(fld);
			}
			return linkFlds;
		}

		protected internal virtual void invalidate(bool forceInvalidate, bool clearFlags)
		{
			for (int i = 0; i < fields.Count; i++)
				((Field)fields[i]).invalidate(forceInvalidate, clearFlags);
		}
	}
}
