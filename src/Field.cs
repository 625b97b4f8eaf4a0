/*
 * A field of a task: its type and picture, its null and default values, the cells of a vector, the
 * range it is located by and the control it shows in. Its value comes from the task's current
 * record.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class Field
	{
		private Task task;
		private int id;
		private String name;
		private char type;
		private char cellsType;
		private char contentType;
		private String picture;
		private String defaultValue;
		private String cellDefaultValue;
		private String nullValue;
		private String nullDisplay;
		private bool nullDefault;
		private bool nullAllowed_;
		private bool virtual_;
		private bool dbModifiable;
		private bool memo;
		private int cachedFldId;
		private int linkId = -1;
		private Range loc;
		private Control ctrl;
		private Expression initExp;

		/// <returns> the empty value of a type: blank text, zero, no date, midnight, false or an empty blob</returns>
		protected internal static String getMagicDefaultValue(char dataType)
		{
			switch (dataType)
			{
				case 'N':
				case 'D':
				case 'T':
					return "00";
				case 'B':
				case 'L':
					return "0";
				case 'O':
				case 'V':
					return XMLparser.getEmptyValue(true);
				default:
					return "";
			}
		}

		protected internal virtual String getMagicDefaultValue()
		{
			return getMagicDefaultValue(type);
		}

		protected internal virtual Task getTask()
		{
			return task;
		}

		protected internal virtual int getId()
		{
			return id;
		}

		protected internal virtual String getName()
		{
			return name;
		}

		protected internal virtual char getType()
		{
			return type;
		}

		protected internal virtual char getCellsType()
		{
			return cellsType;
		}

		protected internal virtual char getContentType()
		{
			return contentType;
		}

		protected internal virtual bool IsContentUnicode()
		{
			return contentType == BlobType.CONTENT_TYPE_UNICODE;
		}

		protected internal virtual bool isTypeMemo()
		{
			return memo;
		}

		protected internal virtual String getPicture()
		{
			return picture;
		}

		protected internal virtual String getDefaultValue()
		{
			return defaultValue;
		}

		protected internal virtual String getCellDefualtValue()
		{
			return cellDefaultValue;
		}

		protected internal virtual String getNullValue()
		{
			return nullValue;
		}

		protected internal virtual bool hasNullDisplayValue()
		{
			return nullDisplay != null;
		}

		protected internal virtual bool isNullDefault()
		{
			return nullDefault;
		}

		protected internal virtual bool nullAllowed()
		{
			return nullAllowed_;
		}

		protected internal virtual bool isVirtual()
		{
			return virtual_;
		}

		protected internal virtual bool getDbModifiable()
		{
			return dbModifiable;
		}

		protected internal virtual int getCachedFldId()
		{
			return cachedFldId;
		}

		internal int getLinkId()
		{
			return linkId;
		}

		protected internal virtual Range getLoc()
		{
			return loc;
		}

		protected internal virtual Control getCtrl()
		{
			return ctrl;
		}

		protected internal virtual void setControl(Control control)
		{
			ctrl = control;
		}

		protected internal virtual void removeControl(Control control)
		{
			if (ctrl == control)
				ctrl = null;
		}

		private Record getRec()
		{
			return task.getDataView().getCurrRec();
		}

		/// <returns> the value in the current record; with checkNullArithmetic, null for a null value
		/// where the task's null arithmetic nullifies</returns>
		protected internal virtual String getValue(bool checkNullArithmetic)
		{
			if (checkNullArithmetic && isNull() && task.getNullArithmetic() == ConstInterface.NULL_ARITH_NULLIFY)
				return null;
			return getRec().getFieldValue(id);
		}

		protected internal virtual bool isNull()
		{
			return getRec().isNull(id);
		}

		/// <returns> the null flag that the record holds, before any null arithmetic</returns>
		protected internal virtual bool isOriginalValueNull()
		{
			return getRec().isNull(id);
		}

		/// <returns> what the control shows: the null display of a null value, else the value</returns>
		protected internal virtual String getDispValue()
		{
			if (isNull() && hasNullDisplayValue())
				return nullDisplay;
			return getValue(false);
		}

		/// <returns> the value of the field's init expression, or its default value when it has none</returns>
		protected internal virtual String getInitExpVal()
		{
			if (initExp == null)
				return defaultValue;
			return initExp.evaluate(type, new PIC(picture, type, task.getClientManager(), task.getCompIdx()).getSize(),
				IsContentUnicode(), cellsType);
		}

		/// <returns> the cell at idx (1 based) of the vector, null for a null cell or one past its end</returns>
		protected internal virtual String getVecCellValue(int idx)
		{
			String vec = getValue(true);
			return (vec == null ? null : new VectorType(vec, Environment.getEncoding()).getVecCell(idx));
		}

		/// <summary> Sets the cell at idx (1 based) of the vector; cells added up to it get the cells' default.</summary>
		protected internal virtual bool setCellVecValue(int idx, String newValue, bool isNull)
		{
			if (idx < 1)
				return false;
			Encoding encoding = Environment.getEncoding();
			String vec = getValue(false);
			if (vec == null || this.isNull())
				vec = BlobType.getEmptyBlobPrefix(cellsType) + ";" + cellsType + "0;";
			VectorType vt = new VectorType(vec, encoding);
			long size = Math.Max(vt.getVecSize(), idx);
			StringBuilder res = new StringBuilder(vec.Substring(0, BlobType.blobPrefixLength(vec)));
			res.Append(vt.getCellsAttr()).Append(size).Append(';');
			for (int i = 1; i <= size; i++)
			{
				String cell = (i == idx ? (isNull ? null : newValue) : (i > vt.getVecSize() ? cellDefaultValue : vt.getVecCell(i)));
				res.Append(cell == null ? -1 : encoding.GetByteCount(cell)).Append(';').Append(cell);
			}
			setValueAndStartRcmp(res.ToString(), false, true, false);
			return true;
		}

		/// <summary>
		/// Stores the value in the current record, marks the record modified when asked, and with
		/// recompute refreshes what the form computes by expressions.
		/// </summary>
		protected internal virtual void setValueAndStartRcmp(String newValue, bool isNull, bool recompute, bool setRecordModified)
		{
			Record rec = getRec();
			rec.setFieldValue(id, newValue, isNull, false);
			if (setRecordModified)
				rec.setModified();
			if (recompute && task.getForm() != null)
				task.getForm().refreshOnExpressions();
		}

		/// <summary> The control shows the value anew at its next refresh; clearFlags clears the field's flags in the record.</summary>
		protected internal virtual void invalidate(bool forceInvalidate, bool clearFlags)
		{
			if (forceInvalidate && ctrl != null)
				ctrl.resetPrevVal();
			if (clearFlags)
				getRec().clearFlag(id, Record.FLAG_MODIFIED);
		}

		/// <summary> Shows the value in the field's control.</summary>
		protected internal virtual void updateDisplay()
		{
			if (ctrl == null)
				return;
			ctrl.resetPrevVal();
			ctrl.setValue(getDispValue());
		}
	}
}
