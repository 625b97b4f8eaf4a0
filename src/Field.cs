/*
 * A field of a task: its type and picture, its null and default values, the cells of a vector, the
 * range it is located by and the control it shows in. Its value comes from the task's current
 * record.
 */
using System;
using System.Collections;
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
		private int cachedFldId;
		private int linkId = -1;
		private Range loc;
		private int[] recomputeBy; // the fields whose change computes this one again
		private Control ctrl;
		private Expression initExp;

		/// <summary>
		/// Reads the fldh tag at the parser's index: field id_ of task_. A vector's defaultvalue is the
		/// default of its cells.
		/// </summary>
		protected internal virtual void fillData(Task task_, int id_)
		{
			XMLparser xmlParser = task_.getClientManager().getXMLParser();
			String defVal = null;
			task = task_;
			id = id_;
			ArrayList attrs = MGData.getAttributes(xmlParser);
			for (int i = 0; i < attrs.Count; i += 2)
			{
				String attr = (String)attrs[i], val = (String)attrs[i + 1];
				if (attr.Equals(ConstInterface.MG_ATTR_NAME))
					name = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_TYPE))
					type = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_PICTURE))
					picture = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_DEFAULTVALUE))
					defVal = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_NULLVALUE))
					nullValue = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_NULLDISPLAY))
					nullDisplay = xmlParser.ChangeSpecial(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_NULLDEFAULT))
					nullDefault = XMLparser.getBoolean(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_NULLALLOWED))
					nullAllowed_ = XMLparser.getBoolean(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_VIRTUAL))
					virtual_ = XMLparser.getBoolean(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_DB_MODIFIABLE))
					dbModifiable = XMLparser.getBoolean(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_INIT))
					initExp = task.getExpById(XMLparser.getInt(val));
				else if (attr.Equals(ConstInterface.MG_ATTR_VEC_CELLS_ATTR))
					cellsType = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_BLOB_CONTENT))
					contentType = val[0];
				else if (attr.Equals(ConstInterface.MG_ATTR_LINK))
					linkId = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_CHACHED_FLD_ID))
					cachedFldId = XMLparser.getInt(val);
				else if (attr.Equals(ConstInterface.MG_ATTR_LOCATE))
				{
					String[] bounds = val.Split(',');
					loc = new Range(this, bounds[0].Trim().Length == 0 ? -1 : XMLparser.getInt(bounds[0]),
						bounds.Length < 2 || bounds[1].Trim().Length == 0 ? -1 : XMLparser.getInt(bounds[1]));
				}
				else if (attr.Equals(ConstInterface.MG_ATTR_RECOMPUTEBY))
				{
					String[] flds = XMLparser.tokenize(val, ",");
					recomputeBy = new int[flds.Length];
					for (int j = 0; j < flds.Length; j++)
						recomputeBy[j] = XMLparser.getInt(flds[j]);
				}
				else
					task.getClientManager().writeErrorToLog("There is no such attr. to <fldh> tag, insert case to Field.fillData for " + attr);
			}
			if (type == ConstInterface.DATA_TYPE_BLOB_VECTOR)
				cellDefaultValue = defVal;
			else
				defaultValue = defVal;
		}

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
			return type == ConstInterface.DATA_TYPE_MEMO;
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

		internal String getNullDisplay()
		{
			return nullDisplay;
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
				return defaultValue ?? getMagicDefaultValue();
			return evaluate(initExp);
		}

		/// <returns> the value of exp as a value of this field, null when it is null</returns>
		internal String evaluate(Expression exp)
		{
			return exp.evaluate(type, new PIC(picture, type, task.getClientManager(), task.getCompIdx()).getSize(),
				IsContentUnicode(), cellsType);
		}

		/// <summary> A field with an init expression takes its value in the current record.</summary>
		internal void compute()
		{
			if (initExp == null)
				return;
			String val = getInitExpVal();
			getRec().setFieldValue(id, val, val == null, false);
			getRec().clearFlag(id, Record.FLAG_MODIFIED);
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
			if (recompute)
				this.recompute();
			if (recompute && task.getForm() != null)
				task.getForm().refreshOnExpressions();
		}

		/// <summary>
		/// Computes again, in the order of the fields, those whose recompute_by names this one, and
		/// shows them: a link field by its link (all of the link's fields and its found flag at once),
		/// any other by its init expression. Each field computed starts the recompute of its own.
		/// </summary>
		private void recompute()
		{
			FieldsTable fieldsTab = task.getDataView().getFieldsTab();
			Record rec = getRec();
			ArrayList linksDone = new ArrayList();
			bool inRecompute = rec.inRecompute();
			rec.setInRecompute(true);
			try
			{
				for (int i = 0; fieldsTab.getField(i) != null; i++)
				{
					Field fld = fieldsTab.getField(i);
					if (fld.recomputeBy == null || Array.IndexOf(fld.recomputeBy, id) < 0)
						continue;
					if (fld.linkId < 0)
					{
						String val = fld.getInitExpVal();
						fld.setValueAndStartRcmp(val, val == null, true, false);
						fld.updateDisplay();
					}
					else if (!linksDone.Contains(fld.linkId))
					{
						linksDone.Add(fld.linkId);
						Link link = task.getLink(fld.linkId);
						link.getLinkedRecord(rec);
						ArrayList linkFlds = fieldsTab.getLinkFileds(fld.linkId);
						if (link.getRetField() != null)
							linkFlds.Add(link.getRetField());
						foreach (Field linkFld in linkFlds)
						{
							linkFld.updateDisplay();
							linkFld.recompute();
						}
					}
				}
			}
			finally
			{
				rec.setInRecompute(inRecompute);
			}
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
