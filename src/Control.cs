/*
 * Represents one control on a task's form and keeps its state in step with the browser page.
 * fillData reads the control's XML definition through the shared parser into a property table and
 * attributes, then sizes per-row arrays: one slot for a plain control, or one per table row for a
 * repeatable one. fillData has to run before any other call, because it sets the task and form and
 * allocates the arrays the other methods index by row. setValue turns stored values into display
 * text, and refreshDispValue sends GUI commands only when the value for a row has changed.
 * Option-list controls build their choice texts and link values per row in computeChoice, and they
 * look up and cache the data-control id so the choices are rebuilt when it changes.
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	/// <summary>
	/// Instances can be ordered with Array.Sort through CompareTo, and linked in a chain through
	/// prevCtrl and nextCtrl.
	/// </summary>
	internal class Control: IComparable
	{
		/// <summary>
		/// These five services are taken from the ClientManager once, in the constructor, and never
		/// reassigned.
		/// </summary>
		private readonly ClientManager clientManager;
		private readonly DisplayConvertor displayConvertor;
		private readonly GUIManager guiManager;
		private readonly XMLparser xmlParser;
		private readonly EventsManager eventsManager;

		private string _name;
		private bool doFocus = true;
		/// <summary>
		/// Browser element ids, one per row (a single slot when not repeatable), filled by
		/// setHtmlId.
		/// </summary>
		private string[] htmlIds;
		private char type;
		private bool isTextAreaCtrl = false;
		private char dataType;
		private bool dataCtrl;
		private bool repeatable;
		private string picStr;
		private bool picExpExists;
		private string prevPicExpResult;
		private PIC pic;
		private string range;
		/// <summary>
		/// Index passed to Record.getDcId to find the data-control values of the current record.
		/// </summary>
		private int ditidx;
		private PropTable propTab;
		private Field field;
		private Expression valExp;
		private Task task;
		private String value;
		/// <summary>
		/// Last internal value pushed to the display for each row; refreshDispValue compares
		/// against it to skip unchanged values.
		/// </summary>
		private string[] prevValues;
		private string[] prevSelectString;
		private Form form;
		private Control parentTable;
		private RunTimeEvent rtEvt;
		private ValidationDetails vd;
		private string [] emptyVec = {""};
		/// <summary>
		/// Data-control id last applied for each row; it starts at -2 so the first comparison with
		/// the record's id differs.
		/// </summary>
		private int [] dcTableRefs;
		private bool hasVerHandler = false;
		private Control prevCtrl = null;
		private Control nextCtrl = null;
		private string subformTaskId;
		private Task subformTask;
		private bool CSSpropsChecked = false;
		private bool hasPropStyle;
		private bool hasPropClass;
		private bool isForceRefresh = false;
		private bool isKeyStrokeOn = false;
		private bool isModifiedByUser = false;
		/// <summary>
		/// Cached results of the GUI parkability check per row; JSparkableTimestamp holds when each
		/// was taken, and -1 means no valid cache.
		/// </summary>
		private bool[] JSparkable;
		private long[] JSparkableTimestamp;
		private string[] currCssStyle;
		/// <summary>
		/// Read-only state last sent to the GUI for each row, so setReadOnlyControl is only called
		/// when it changes.
		/// </summary>
		private bool[] currReadyOnly;
		private bool interactiveUpdate = false;
		private bool rangeChanged = false;

		//multi choices controls
		private string [][] choiceDisps; // per addLine , control
		/// <summary>
		/// Link values for the choices of each row; null means the row must be computed again by
		/// computeChoice.
		/// </summary>
		private string [][] choiceLinks; // per addLine , control
		/// <summary>
		/// Numeric form of each link value, filled only for 'N', 'D' and 'T' data types.
		/// </summary>
		private NUM_TYPE [][] choiceNums; // per addLine , control

		/// <summary>
		/// Constructor
		/// </summary>
		protected internal Control(ClientManager clientManager_)
		{
			// The later services are fetched from the manager after it is stored, so
			// clientManager_ must not be null.
			this.clientManager = clientManager_;
			this.displayConvertor = clientManager.getDisplayConvertor();
			this.guiManager =  clientManager.getGUIManager();
			this.xmlParser = clientManager.getXMLParser();
			this.eventsManager = clientManager.getEventsManager();
		}



		/// <summary>
		/// The sort is used to move the controls in advance, when needed. The
		/// CompareTo method is used by the array sort method.
		/// Sorting is done by comparing first the Tab order property and next the ditidx.
		/// </summary>
		/// <param name="obj"> a control to compare to</param>
		/// <returns> int - according to comparison result
		/// </returns>
		public virtual int CompareTo(object obj)
		{
			// A non-Control argument compares as smaller, so this control sorts after it.
			if (!(obj is Control))
			{
				return 1;
			}
			Control compCtrl = (Control) obj;

			// Order is by the integer value of property 314, then by ditidx. A control without the
			// property sorts before one that has it. Example: values 3 and 5 give -1; two controls
			// both with 4 and ditidx 7 and 2 give 1.
			Property tabProp = compCtrl.getProp(314);
			Property tprop = this.getProp(314);
			if ((null == tprop) && (null == tabProp))
				return 0;
			if (null == tprop)
				return -1;
			if (null == tabProp)
				return 1;
			int tTabOrder = System.Int32.Parse(tprop.getValue());
			int compTabOrder = System.Int32.Parse(tabProp.getValue());
			if (tTabOrder > compTabOrder)
			{
				return 1;
			}
			else if (tTabOrder < compTabOrder)
			{
				return -1;
			}
			else
			{
				if (this.getDitIdx() > compCtrl.getDitIdx())
					return 1;
				else if (this.getDitIdx() < compCtrl.getDitIdx())
					return - 1;
				else return 0;
			}
		}

		/// <summary>
		/// Parses XML for control objects. Dependent on propTable hierarchial structure (Server).
		/// </summary>
		/// <returns>void
		/// </returns>
		protected internal virtual void fillData(Task taskRef, int ditidx)
		{
			// The task and form references are set only on the first call, so later calls keep the
			// original task.
			if (this.task == null)
			// if the properties references were not initiated yet - do it
				initReferences(taskRef);

			this.ditidx = ditidx;
			String foundTagName;

			// Consumes nested tags until initInnerObjects reports the closing control tag, an
			// unknown tag or the end of the data.
			do
			{
				foundTagName = xmlParser.getNextTag();
			}
			while (initInnerObjects(foundTagName));

			// A picture is built only when both the picture string and the data type were given;
			// an 'H' in the picture of a data control switches the picture to Hebrew.
			if (picStr != null && dataType != '\0')
			{
				this.pic = new PIC(this.picStr, this.dataType, this.clientManager, this.task.getCompIdx());
				if (dataCtrl && picStr.IndexOf('H') > - 1)
					this.pic.setHebrew();
			}
			else if (type == 'I')
			{
				if (dataType == '\0')
					dataType = 'A';
			}
			else if (type == 'H')
			{
				dataType = 'A';
			}
			else
				if (type != 'A' && type != 'F' && type != 'M' && type != 'O')
				clientManager.writeErrorToLog("in Control.fillData(): missing datatype or picture string for control: " + this._name);
			// dcTableRefs is sized like the other per-row arrays; every entry starts at -2.
			if (isOptListCtrl())
			{
				int dcTabSize;
				if (repeatable)
					dcTabSize = form.getTableSize();
				else
					dcTabSize = 1;
				dcTableRefs = new int [dcTabSize];
				for (int i = 0; i < dcTabSize; i++)
					dcTableRefs[i] = - 2;
			}
			if (repeatable)
			{
				int tabSize = form.getTableSize();
				// Int32.MinValue from getTableSize is treated as a malformed table definition and
				// stops the load with an exception.
				if (tabSize == Int32.MinValue)
					throw new System.ApplicationException("in Control." + "FillData(): Illegal HTML file format for task '" + this.task.getProp(46).getValue() + "'. " + "Pleas re-check table's 'Detail line #' definitions");
				prevValues = new string[tabSize];
				prevSelectString = new string[tabSize];
				currCssStyle = new string[tabSize];
				currReadyOnly = new bool[tabSize];
				htmlIds = new string[tabSize];
				JSparkable = new bool[tabSize];
				JSparkableTimestamp = new long[tabSize];
				choiceDisps = new String[tabSize][];
				choiceLinks = new String[tabSize][];
				choiceNums = new NUM_TYPE[tabSize][];
				// A timestamp of -1 forces the first visibility-aware isParkable call on each row
				// to ask the GUI.
				for (int i = 0; i < tabSize; i++)
					JSparkableTimestamp[i] = -1;
			}
			else
			{
				this.prevValues = new string[1];
				this.prevSelectString = new string[1];
				this.currCssStyle = new string[1];
				this.currReadyOnly = new bool[1];
				htmlIds = new string[1];
				JSparkable = new bool[1];
				JSparkableTimestamp = new long[1]{- 1};
				choiceDisps = new String[1][];
				choiceLinks = new String[1][];
				choiceNums = new NUM_TYPE[1][];
			}
		} // FillData


		/// <summary>
		/// Returns true while more inner tags of this control remain to be read, and false to end
		/// the loop in fillData.
		/// </summary>
		private bool initInnerObjects(string foundTagName)
		{
			if (foundTagName == null)
				return false;
			if (String.CompareOrdinal(foundTagName, ConstInterface.MG_TAG_PROP) == 0)
			{
				// Repeated property tags all feed the same PropTable, created on the first one.
				if (propTab == null)
				{
					propTab = new PropTable(clientManager);
				}
				propTab.fillData(this, 'C', task);
			}
			else if (String.CompareOrdinal(foundTagName, ConstInterface.MG_TAG_CONTROL) == 0)
			{
				parseAttributes();
			}
			else if (String.CompareOrdinal(foundTagName, "/" + ConstInterface.MG_TAG_CONTROL) == 0)
			{
				// Moves the parser past the closing tag so the caller continues after this
				// control.
				xmlParser.setCurrIndex2EndOfTag();
				return false;
			}
			else
			{
				clientManager.writeErrorToLog("There is no such tag in Control. Insert else if to Control." + "initInnerObjects for " + foundTagName);
				return false;
			}
			return true;
		}


		/// <returns>void
		/// </returns>
		private void initReferences(Task taskRef)
		{
			//referenced by many propertyes in method's calls
			this.task = taskRef;
			this.form = task.getForm();
		}


		/// <summary>
		/// Parses the attributes for Control
		/// </summary>
		private void parseAttributes()
		{
			// Finds the end of the opening tag, moves the current index past the tag name, then
			// splits the remaining text into alternating name/value tokens.
			int controlClosingTagIndex = xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, xmlParser.getCurrIndex());
			if (controlClosingTagIndex != - 1 && controlClosingTagIndex < xmlParser.getXMLdata().Length)
			{
				string tagSubstr = xmlParser.getXMLsubstring(controlClosingTagIndex);
				xmlParser.add2CurrIndex(tagSubstr.IndexOf(ConstInterface.MG_TAG_CONTROL) + ConstInterface.MG_TAG_CONTROL.Length);
				ArrayList parsedControlAttrsTokens = XMLparser.getTokens(xmlParser.getXMLsubstring(controlClosingTagIndex), ConstInterface.XML_ATTR_DELIM);
				// Steps by two because tokens come in name, value pairs; an odd count would index
				// past the end at i + 1.
				for (int i = 0; i < parsedControlAttrsTokens.Count; i += 2)
				{
					String attrName = (string) parsedControlAttrsTokens[i];
					string attrValue = (string) parsedControlAttrsTokens[i + 1];
					if (attrName.Equals(ConstInterface.MG_ATTR_SUBFORM_TASK))
						subformTaskId = attrValue;
					else if (attrName.Equals(ConstInterface.MG_ATTR_TYPE))
						type = attrValue[0];
					else if (attrName.Equals(ConstInterface.MG_ATTR_DATA_CTRL))
						dataCtrl = XMLparser.getBoolean(attrValue);
					else if (attrName.Equals(ConstInterface.MG_ATTR_TEXTAREA))
						isTextAreaCtrl = XMLparser.getBoolean(attrValue);
					else
					{
						clientManager.writeErrorToLog("There is no such attr. to <control ...> tag, insert case to Control.FillName for " + attrName);
					}
				}
				//The next movement is for the </CONTROL> tag.
				xmlParser.setCurrIndex(++controlClosingTagIndex);
			}
			else
			{
				clientManager.writeErrorToLog("in Control.FillName() out of string bounds");
			}
		}

		/// <returns>ValidationDetails
		/// </returns>
		protected internal virtual ValidationDetails buildPicture(string oldVal, string val)
		{
			// Controls of type 'A', 'M' or 'O' get no validation details.
			if (type == 'A' || type == 'M' || type == 'O')
			{
				return null;
			}

			// With a picture expression the cached details are dropped, so each call builds new
			// ones with the current picture.
			if (picExpExists)
				vd = null;
			// Without a picture expression the same object is reused and only its values change,
			// so earlier callers see the update; setRange clears it to force a rebuild.
			if (vd == null)
				vd = new ValidationDetails(oldVal, val, range, pic, this, this.clientManager);
			else
			{
				vd.setValue(val);
				vd.setOldValue(oldVal);
			}
			return vd;
		}


		/// <returns>ValidationDetails
		/// </returns>
		protected internal virtual ValidationDetails buildCopyPicture(string oldVal, string val)
		{
			if (type == 'A' || type == 'M' || type == 'O')
			{
				return null;
			}
			ValidationDetails tmpVd = getCopyOfVD();
			tmpVd.setValue(val);
			tmpVd.setOldValue(oldVal);
			return tmpVd;
		}


		/// <returns>ValidationDetails
		/// </returns>
		private ValidationDetails getCopyOfVD()
		{
			if (vd == null)
			{
				// With nothing cached, the copy is seeded with the current display value as both
				// old and new value.
				return new ValidationDetails(value, value, range, pic, this, this.clientManager);
			}
			else
				return new ValidationDetails(vd, this.clientManager);
		}


		/// <returns>String
		/// </returns>
		protected internal virtual string getName()
		{
			// Repeatable controls append the current row, for example "amount" on row 3 gives
			// "amount_3"; Int32.MinValue as row maps to "_0".
			if (repeatable)
				return getName(form.getCurrRow());
			else return _name;
		}


		/// <returns>String
		/// </returns>
		protected internal virtual string getName(int line)
		{
			if (repeatable)
			{
				if (line > Int32.MinValue)
					return _name + "_" + line;
				else
					return _name + "_0";
			}
			else
				return _name;
		}

		protected internal virtual string getControlName()
		{
			return _name;
		}

		protected internal virtual void setControlName(string name)
		{
			this._name = name;
		}

		/// <returns>Property
		/// </returns>
		protected internal virtual Property getProp(int propId)
		{
			if (propTab != null)
				return propTab.getPropById(propId);
			else return null;
		}


		/// <returns>bool
		/// </returns>
		protected internal virtual bool hasCSSPropClass()
		{
			return hasPropClass;
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool hasCSSPropStyle()
		{
			return hasPropStyle;
		}

		/// <returns>void
		/// </returns>
		private void fillCSSProps()
		{
			// Runs once per control; the flags set here are what hasCSSPropClass and
			// hasCSSPropStyle report afterwards.
			if (!CSSpropsChecked)
			{
				Property propCSSClass = getProp(261);
				Property propCSSDisabledClass = getProp(262);
				Property propCSSActiveClass = getProp(263);
				Property propDefaultStyle = getProp(264);
				Property propMouseOverStyle = getProp(265);
				Property propMouseDownStyle = getProp(266);
				if (propCSSClass != null || propCSSDisabledClass != null || propCSSActiveClass != null)
				{
					propTab.fillCSSClass(this);
					hasPropClass = true;
				}
				else
					hasPropClass = false;

				if (propDefaultStyle != null || propMouseOverStyle != null || propMouseDownStyle != null)
				{
					propTab.fillCSSStyle(this);
					// The default style property is looked up again after fillCSSStyle, so one
					// present at that point is passed on below.
					if (propDefaultStyle == null)
						propDefaultStyle = getProp(264);
					hasPropStyle = true;
				}
				else
					hasPropStyle = false;

				addNavPropsToStyleProps(propDefaultStyle, propMouseOverStyle, propMouseDownStyle);
				CSSpropsChecked = true;
			}
		}


		/// <returns>void
		/// </returns>
		private void addNavPropsToStyleProps(Property propDefaultStyle, Property propMouseOverStyle, Property propMouseDownStyle)
		{
			if (hasPropStyle)
			{
				// StyleSetFont
				Property propCssFontName = getProp(21);
				Property propCssFontSize = getProp(22);
				Property propCssFontBold = getProp(23);
				Property propCssFontItalic = getProp(24);
				Property propCssFgColor = getProp(61);
				Property propCssUlColor = getProp(51);
				if (propCssFontName != null || propCssFontSize != null || propCssFontBold != null || propCssFontItalic != null || propCssFgColor != null || propCssUlColor != null)
				{
					ArrayList connectedPropVec = new ArrayList(6);
					if (propCssFontName != null)
						connectedPropVec.Add(propCssFontName);
					if (propCssFontSize != null)
						connectedPropVec.Add(propCssFontSize);
					if (propCssFontBold != null)
						connectedPropVec.Add(propCssFontBold);
					if (propCssFontItalic != null)
						connectedPropVec.Add(propCssFontItalic);
					if (propCssFgColor != null)
						connectedPropVec.Add(propCssFgColor);
					if (propCssUlColor != null)
						connectedPropVec.Add(propCssUlColor);
					if (propDefaultStyle != null)
						propDefaultStyle.setConnectedVector(connectedPropVec);
					if (propMouseOverStyle != null)
						propMouseOverStyle.setConnectedVector(connectedPropVec);
					if (propMouseDownStyle != null)
						propMouseDownStyle.setConnectedVector(connectedPropVec);
				}
			}
		}


		protected internal virtual Task getTask()
		{
			return task;
		}


		protected internal virtual void setValue(String mgVal)
		{
			// Option-list controls store the index of the matching choice instead of formatted
			// text, so the conversion below is skipped for them.
			bool okToRefreshDispValue = true;

			if (mgVal == null)
			{
				// A null value shows as empty text; without a field, the value used for comparison
				// becomes the default for the data type.
				value = "";
				if (field == null)
					mgVal = Field.getMagicDefaultValue(dataType);
			}
			else
				if (isOptListCtrl())
			{
				// A negative current row is clamped to row 0 before it indexes the choice arrays.
				int line = isRepeatable() ? form.getCurrRow() : 0;
				if (line < 0)
				{
					line = 0;
				}

				value = "" + getIndexOfChoice(mgVal, line, (field != null ? field.isNull() : false));
				okToRefreshDispValue = false;
			}

			if (okToRefreshDispValue)
			{
				// Converts through the picture and range unless the control is a check box or the
				// field's null display value applies; in that case the raw value is shown.
				if (type != 'C' && (field == null || !field.isNull() || !field.hasNullDisplayValue()))
				//  check if control type is not a check box and control has a field but field not empty
				{
					try
					{
						value = displayConvertor.mg2disp(mgVal, range, pic, type == 'S', task.getCompIdx());
						value = XMLparser.rtrim(value);
					}
					catch (System.SystemException e)
					{
						// On a conversion error the display is emptied and the type's default
						// value is used for the change check.
						clientManager.writeErrorToLog("in Control.setValue() of control '" + _name + "': mgval: " + mgVal, e);
						value = "";
						mgVal = Field.getMagicDefaultValue(dataType);
					}
				}
				else
				{
					// A null field's raw value is cut to the picture's mask length before it is
					// shown.
					if (field != null && field.isNull() && mgVal.Length > pic.getMaskLength())
					{
						mgVal = mgVal.Substring(0, pic.getMaskLength());
					}
					value = mgVal;
				}
			}
			// Every path ends here, which decides whether GUI commands are actually sent.
			refreshDispValue(mgVal);
		} // setValue


		/// <summary>
		/// Only option-list controls are handled; the returned string is empty in every path.
		/// </summary>
		protected internal String refreshDispRange(GUICmdsCollection cmdsBuf)
		{
			String order = "";
			if (isOptListCtrl())
			{
				DataView view = task.getDataView();
				Record rec = view.getCurrRec();
				int dcId = rec.getDcId(ditidx);
				DcValues dcValues = null;
				int line = repeatable ? form.getCurrRow() : 0;
				if (line < 0)
				{
					line = 0;
				}

				// Options are sent only when the form was refreshed or a refresh was forced, and
				// rangeChanged then makes the next refreshDispValue resend the selection.
				if (form.formRefreshed() || isForceRefresh)
				{
					dcValues = view.getDcValues(dcId);
					guiManager.setOptionsToSelectCtrl(this, getDispVals(line), dcValues.getDispVals(), cmdsBuf);
					rangeChanged = true;
				}
			}
			return order;
		} // refreshDispRange


		/// <summary>
		/// Compares the value with the one last sent for the row, stores it, and queues or issues
		/// the GUI update that fits the control type.
		/// </summary>
		private void refreshDispValue(string mgVal)
		{
			int line = repeatable?form.getCurrRow():0;
			bool isDifValue = true;
			int savedMode2Server = - 1;
			if (line < 0)
			{
				line = 0;
			}
			GUICmdsCollection cmdsBuf = new GUICmdsCollection(guiManager);
			object[] args = null;
			// A form refresh resends everything anyway, so a pending forced refresh is cleared.
			if (form.formRefreshed())
			{
				isForceRefresh = false;
			}

			try
			{
				// beforeGUICommands and afterGUICommands bracket the work; the finally block
				// restores the saved mode even on the early returns.
				savedMode2Server = guiManager.beforeGUICommands(task);
				if (ExpressionEvaluator.StorageFldAlphaOrUnicode(dataType))
				{
					// For alpha and unicode data, trailing spaces are ignored, so "ab" and "ab  "
					// count as the same value.
					if (XMLparser.rtrim(mgVal) == XMLparser.rtrim(prevValues[line]) || mgVal != null && XMLparser.rtrim(mgVal).Equals(XMLparser.rtrim(prevValues[line])))
						isDifValue = false;
				}
				else if (mgVal == prevValues[line] || mgVal != null && mgVal.Equals(prevValues[line]))
					isDifValue = false;

				// The new value is stored before the type switch, so a value not sent because of
				// an early return is still treated as sent.
				prevValues[line] = mgVal;
				try
				{
					switch (type)
					{
						//handle selectControl different way
						case 'S':
						case 'B':
						case 'T':
							if (isOptListCtrl())
							{
								DataView view = task.getDataView();
								Record rec = view.getCurrRec();
								int dcId = rec.getDcId(ditidx);
								int dcRef = getDcRef();

								if (rangeChanged)
									isDifValue = true;
								rangeChanged = false;

								// When the record's data-control id differs from the one this row
								// used, the choices are cleared and resent on a refresh, and the
								// new id is recorded.
								if (isDataCtrl() && dcRef != dcId)
								{
									if (form.formRefreshed() || isForceRefresh)
									{
										clearRange(line);
										isDifValue = true;
										prevSelectString[line] = null;
										refreshDispRange(cmdsBuf);
									}
									setDcRef(dcId);
								}
							}

							if (!isDifValue)
								return;
							args = new object[3];
							args[0] = int.Parse(getHtmlId());
							args[1] = value;
							args[2] = type == 'S';
							// A value is queued for option lists, on a form refresh or forced
							// refresh, or when the value expression is computed only by the
							// client; other cases send nothing.
							if (type == 'S' || form.formRefreshed() || isForceRefresh ||
								(valExp != null && valExp.computedByClientOnly()))
							{
								cmdsBuf.addCSCommand(GUICmdType.setField, args);
							}
							else
							{
								return;
							}
							break;
						case 'H':
							if (!isDifValue)
								return;
							if (!form.formRefreshed() && !isForceRefresh)
								return;
							args = new object[] { int.Parse(getHtmlId()), value };
							cmdsBuf.addCSCommand(GUICmdType.setHtmlField, args);
							break;
						case 'C':
							// A check box is resent even unchanged while execution is stopped, and
							// its "checked" state comes from the boolean reading of the internal
							// value.
							if (!isDifValue && !eventsManager.stopExecution())
							{
								return;
							}
							args = new object[] { int.Parse(getHtmlId()), "checked", DisplayConvertor.toBoolean(mgVal) };
							cmdsBuf.addCSCommand(GUICmdType.chgCSS, args);
							break;
						case 'R': 
							Control clickedRadio = clientManager.getCurrClickedRadio();
							if (!isDifValue)
							{
								// An unchanged radio value is reapplied only while execution is
								// stopped and this is the radio that was clicked.
								if (!eventsManager.stopExecution() || clickedRadio != this)
									return ;
							}
							guiManager.setRadioChecked(this, value);
							return;

						case 'A':
						case 'M':
						case 'O':
							return ;

						case 'I': 
							// Images are sent straight to the GUI and do not go through the
							// command buffer.
							if (isDifValue)
							{
								if (value != null && value.Length >= 0)
								{
									guiManager.setImage(this, value);
								}
							}
							return ;

						default: 
							clientManager.writeErrorToLog("in Control.refreshDispValue() unknown type: " + type);
							return ;
					}
					// Flushes the queued command to the current window; only the cases that break
					// out of the switch reach this.
					guiManager.addCommands(cmdsBuf, guiManager.getCurrWnd());
				}
				catch (System.SystemException)
				{
					clientManager.writeErrorToLog("in Control.refreshDispValue() for control: " + _name);
				}
			}
			finally
			{
				guiManager.afterGUICommands(savedMode2Server);
			}
		} // refreshDispValue


		protected internal virtual void setValue(ValidationDetails vd)
		{
			string mgVal, dispVal;
			int line;
            // Unlike setValue(string), this overload takes a value from the input and writes it to
            // the field.
            bool isNull = vd.getIsNull();

			dispVal = vd.getDispValue();
            // Null input with a null display value stores the field's default; fields of type 'V'
            // use the cell default.
            if(isNull && field.hasNullDisplayValue())
            {
                mgVal = field.getType() == 'V' ? field.getCellDefualtValue() : field.getDefaultValue();
            }
            else
            {
                mgVal = getMgValue(dispVal, task.getCompIdx());
            }
			
			line = repeatable ? form.getCurrRow() : 0;
			if (mgVal != null)
			{
				// Recording the value as already shown keeps the next refreshDispValue from
				// echoing the user's own input back.
				prevValues[line] = mgVal;

				if (field != null)
				{
					// The field is written and recomputation started only when the display text
					// changed, or on every call while keystroke mode is on.
					if (!dispVal.Equals(value) || keyStrokeOn())
					{
                        field.setValueAndStartRcmp(mgVal, isNull, true, true);
					}
				}
				this.value = dispVal;
			}
		} // setValue


		/// <returns>String
		/// </returns>
		protected internal virtual string getMgValue(string dispVal, int compIdx)
		{
			string mgVal = null;
			// Check boxes store their display value unchanged.
			if (this.getType() == 'C')
			{
				mgVal = dispVal;
			}
			else if (isOptListCtrl())
			{
				try
				{
					int line = isRepeatable() ? form.getCurrRow() : 0;
					if (line < 0)
					{
						line = 0;
					}

					// For option lists the display value is a choice index resolved through
					// getLinkValue; a parse or lookup failure falls back to the field value, then
					// the value expression, else null.
					mgVal = getLinkValue(System.Int32.Parse(dispVal), line);
				}
				catch (System.SystemException)
				{
					if (field != null)
					{
						mgVal = field.getValue(true);
					}
					else if (valExp != null)
					{
						mgVal = valExp.evaluate(dataType, pic.getSize(), true, '0');
					}
					else
					{
						mgVal = null;
					}
				}
			}
			else
			{
				mgVal = displayConvertor.disp2mg(dispVal, range, pic, task.getCompIdx());
				// Blob fields of type 'O' get the field's content type added to the converted
				// value.
				if (this.field != null && this.field.getType() == 'O')
					mgVal = BlobType.setContentType(mgVal, this.field.getContentType());
			}
			return mgVal;
		} // getMgValue


		/// <returns>void
		/// </returns>
		protected internal virtual void refreshDisplay()
		{
			// Subform controls ('F') are not refreshed here.
			if (type != 'F')
			{
				// Mode 'E' makes the control read-only regardless of its properties.
				bool isDisplayMode = task.getMode() == 'E';
				int savedMode2Server = -1;
				try
				{
					savedMode2Server = guiManager.beforeGUICommands(task);
					if (propTab != null)
					{
						// CSS properties are resolved on the first refresh, before the property
						// table refreshes its display.
						fillCSSProps();
						try
						{
							propTab.refreshDisplay(false, false);
						}
						catch (System.SystemException)
						{
							clientManager.writeErrorToLog("in Control.refreshDisplay(): control name: " + getName());
						}
					}
					// The value source is chosen in order: value expression, then bound field,
					// then the control's own value, which is only resent.
					if (valExp != null)
					{
						setValue(valExp.evaluate(dataType, pic.getSize(), true, '0'));
					}
					else if (field != null)
					{
						setValue(field.getDispValue());
					}
					else if (type != 'A' && type != 'M' && type != 'O')
					{
						refreshDispValue(value);
					}

					// Read-only state is sent only when it differs from what is cached for the
					// row.
					bool readOnlyNow = isDisplayMode || (!isParkable(false, false) || !isModifiable());
					if (getCurrReadOnly() != readOnlyNow)
					{
					    setCurrReadyOnly(readOnlyNow);
					    guiManager.setReadOnlyControl(this, readOnlyNow);
					}

				}
				finally
				{
					guiManager.afterGUICommands(savedMode2Server);
				}
			}
		}

        ///<summary>
        ///Fill or initialize style (class attribute) 
        ///</summary>
        /// <returns>void
        /// </returns> 
        protected internal virtual void refreshPropCSS(Property cssProp, int line)
        {
            // The class is sent only when the property's stored value for the row differs from the
            // one last applied.
            if(cssProp != null &&
                ! cssProp.getPrevValue(line).Equals(currCssStyle[line]) )
            {
                cssProp.refreshDisplayCSS(line);
                this.currCssStyle[line] = cssProp.getPrevValue(line);
            }
        }

		/// <returns>char
		/// </returns>
		protected internal virtual char getType()
		{
			return type;
		}

		/// <returns>char
		/// </returns>
		protected internal virtual char getDataType()
		{
			return dataType;
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void setDataType(char dt)
		{
			// Data type 'M' is stored as 'A'.
			if (dt == 'M')
			{
				dt = 'A';
			}
			dataType = dt;
		}


		/// <returns>String
		/// </returns>
		protected internal virtual string getValue()
		{
			return value;
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void setRange(string newRange)
		{
			range = newRange;
			// Dropping the cached details makes the next buildPicture use the new range.
			vd = null;
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool isRepeatable()
		{
			return repeatable;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setRepeatable(bool cRepeatable)
		{
			repeatable = cRepeatable;
		}

		/// <returns>PIC
		/// </returns>
		protected internal virtual PIC getPIC()
		{
			return pic;
		}

		protected internal virtual PIC computePIC(string picExpResult)
		{
			// A new PIC is built only when the expression result differs from the previous one;
			// otherwise the cached picture is returned.
			if (prevPicExpResult == null || !prevPicExpResult.Equals(picExpResult))
			{
				pic = new PIC(picExpResult, dataType, clientManager, task.getCompIdx());
				prevPicExpResult = picExpResult;
			}
			return pic;
		}


		/// <returns>int
		/// </returns>
		protected internal virtual int getDitIdx()
		{
			return ditidx;
		}

		/// <returns>Field
		/// </returns>
		protected internal virtual Field getField()
		{
			return field;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setField(string valueStr)
		{
			// The identifier has the form "parent,index", for example "0,5" looks up index 5 under
			// parent 0. A comma at position 0 or no comma throws, as does a field that is not
			// found.
			int commaPos = valueStr.IndexOf(",");
			if (commaPos > 0)
			{
				int parentIdx = Int32.Parse(valueStr.Substring(0, commaPos));
				int idx = Int32.Parse(valueStr.Substring(commaPos + 1));
				this.field = task.getField(parentIdx, idx, true);
			}
			else
			{
				throw new System.ApplicationException("in Control.setField(): " + "illegal field identifier: " + valueStr);
			}
			if (field == null)
			{
				throw new System.ApplicationException("in Control.setField(): " + "field not found: " + valueStr);
			}
			// The field keeps a back-reference to this control; removeRefFromField undoes it.
			this.field.setControl(this);
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void removeRefFromField()
		{
			if (this.field != null)
			{
				this.field.removeControl(this);
			}
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void setValExp(Expression exp)
		{
			this.valExp = exp;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setPicStr(string format, Expression exp)
		{
			picStr = format;
			// The flag is only ever set true; nothing in this class clears it.
			if (exp != null)
			{
				picExpExists = true;
			}
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void setParentMagicTable(Control parentTable)
		{
			this.parentTable = parentTable;
		}


		/// <returns>String
		/// </returns>
		protected internal virtual string getHelpUrl()
		{
			if (propTab == null)
				return null;
			Property prop = propTab.getPropById(54);
			if (prop != null)
			{
				return prop.getValue();
			}
			return null;
		}

		protected internal virtual bool checkProp(int propId, bool defaultRetVal)
		{
			bool retVal = defaultRetVal;
			Property prop = getProp(propId);
			if (prop != null)
			{
				retVal = prop.getValueBoolean();
			}
			return retVal;
		}

		/// <summary>
		/// For a repeatable control asked about a row other than the current one, the property's
		/// stored value for that row is read instead of its current value.
		/// </summary>
		protected internal virtual bool checkProp(int propId, bool defaultRetVal, int line)
		{
			bool retVal = defaultRetVal;
			if (repeatable && form.getCurrRow() != line)
			{
				Property prop = getProp(propId);
				if (prop != null)
					retVal = DisplayConvertor.toBoolean(prop.getPrevValue(line));
			}
			else
				retVal = checkProp(propId, defaultRetVal);
			return retVal;
		}

		/// <summary>
		/// Note that the convention of the 'prevValues' array for line is:
		/// - If the control is not a table column then line == 0,
		/// - else, the table line is line of the form (form.getCurrRow()).
		/// </summary>
		/// <returns></returns>
		protected internal virtual int getLine()
		{
			int line = 0;
			if (repeatable)
				line = form.getCurrRow();
			return line;
		}

		protected internal virtual void resetJSParkTimestamp()
		{
			// For 'H' controls the GUI's global change timestamp is reset; for other types only
			// the current row's cache is marked invalid with -1.
			if (type == 'H')
				//htmlEvent JS should be updated on next run
				this.guiManager.setChangeJSTimestamp();
			else
				JSparkableTimestamp[getLine()] = -1;
		}

		protected internal virtual void setJSParkTimestamp(bool parkable, int line)
		{
			if (!repeatable)
				line = 0;
			// Ticks minus 621355968000000000, divided by 10000, gives milliseconds counted from
			// 1970. The +1 makes this entry count as newer than a change timestamp taken in the
			// same millisecond, because isParkable uses a strict less-than.
			JSparkableTimestamp[line] = (DateTime.Now.Ticks - 621355968000000000L) / 10000 + 1;
			JSparkable[line] = parkable;
		}

		/// <summary>
		/// Walks up through nested subforms; each enclosing subform control must allow property
		/// 269, which defaults to true.
		/// </summary>
		private bool tabIntoIsAllowedOnSubform(Control subFormCtrl)
		{
			bool retVal = subFormCtrl.checkProp(269, true);
			if (retVal)
			{
				Form currFormOfSubformCtrl = subFormCtrl.getForm();
				if (currFormOfSubformCtrl != null)
				{
					if (currFormOfSubformCtrl.isSubForm())
					{
						retVal = tabIntoIsAllowedOnSubform(currFormOfSubformCtrl.getSubFormCtrl());
					}
				}
			}
			return retVal;
		}

		/// <returns>bool
		/// </returns>
		private bool isParkable(bool checkVisibility, bool moveByTab)
		{
			// Types 'A', 'I', 'F', 'M' and 'O' can never take focus; the checks after this only
			// narrow the result.
			bool isparkable = this.type != 'A' && this.type != 'I' && this.type != 'F' && this.type != 'M' && this.type != 'O';
			if (moveByTab)
			{
				isparkable = isparkable && this.checkProp(269, true); // move in tab
				if (isparkable && form.isSubForm())
				{
					isparkable = tabIntoIsAllowedOnSubform(form.getSubFormCtrl());
				}
			}
			// return false if any property & is null
			if (isparkable)
			{
				isparkable = checkProp(62, true) && checkProp(315, true); // enabled, tab order
				if (isparkable)
				{
					// The control must be bound to a field of its own task; a control without a
					// field is never parkable.
					isparkable = field != null && field.getTask() == task;
					if (isparkable)
					{
						if (checkVisibility)
							isparkable = checkProp(61, true);
					}
					if (isparkable && parentTable != null)
					{
						isparkable = parentTable.checkProp(62, true) && (!checkVisibility || parentTable.checkProp(61, true));
					}
					if (isparkable && this.type == 'H')
					{
						isparkable = (this.getProp(14) != null); // ALWAYS_CALL_SERVER
					}
					if (isparkable)
					{
						if (checkVisibility)
						{
							int line = getLine();
							// The cached GUI answer is reused while it is newer than the last GUI
							// change; otherwise the GUI is asked and the answer is stored with the
							// current time.
							if (guiManager.getChangeJSTimestamp() < JSparkableTimestamp[line])
							{
								isparkable = JSparkable[line];
							}
							else
							{
								isparkable = guiManager.isParkable(this);
								JSparkableTimestamp[line] = (DateTime.Now.Ticks - 621355968000000000L) / 10000;
								JSparkable[line] = isparkable;
							}
						}
					}
				}
			}
			return isparkable;
		} // isParkable

		protected internal virtual bool isParkable()
		{
			return isParkable(true, false);
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setStyle(bool is2D, bool allColumn)
		{
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void refreshOnExpression()
		{
			int propSize = propTab == null ? 0 : propTab.getSize();
			bool refresh = false;
			// The loop stops at the first property that needs a refresh, so refreshDisplay runs at
			// most once.
			for (int p = 0; p < propSize && !refresh; p++)
			{
				Property prop = propTab.getProp(p);
				int propId = prop.getID();
				switch (propId)
				{
					//Store editor for subform
					case 43:
						// Property 43 triggers a refresh when it is an expression, or when the
						// bound field belongs to a different task.
						if (!prop.isExpression() && field != null && field.getTask() != task)
						{
							refresh = true;
						}
						else if (prop.isExpression())
						{
							refresh = true;
						}
						break;

					case 21: 
					case 22: 
					case 23: 
					case 24: 
					case 51:
					case 61: 
					case 62: 
					case 82: 
					case 98: 
						if (prop.isExpression())
						{
							refresh = true;
						}
						break;

					default: 
						break;
				}
				if (refresh)
				{
					refreshDisplay();
				}
			}
		} // refreshOnExpression


		/// <returns>bool
		/// </returns>
		protected internal virtual bool isDataCtrl()
		{
			return dataCtrl;
		}

		/// <returns>bool
		/// </returns>
		protected internal bool isOptListCtrl()
		{
			return type == 'S';
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool isRtEvtNull()
		{
			return (null == rtEvt);
		}

		/// <summary>
		/// Always stores a non-null event, but returns true only when no event was stored before.
		/// </summary>
		protected internal virtual bool setRtEvt(RunTimeEvent aRtEvt)
		{
			if (aRtEvt == null)
			{
				return false;
			}
			if (rtEvt == null)
			{
				this.rtEvt = aRtEvt;
				return true;
			}
			else
			{
				this.rtEvt = aRtEvt;
				return false;
			}
		}

		/// <returns>RunTimeEvent
		/// </returns>
		protected internal virtual RunTimeEvent getRtEvt()
		{
			return this.rtEvt;
		}

		private int getDcRef()
		{
			// Indexed by the current row for repeatable controls and by 0 otherwise.
			return dcTableRefs[getDcLineNum()];
		}
		private void setDcRef(int dcId)
		{
			dcTableRefs[getDcLineNum()] = dcId;
		}
		private int getDcLineNum()
		{
			int line;
			if (repeatable)
			{
				line = form.getCurrRow();
			}
			else
			{
				line = 0;
			}
			return line;
		}


		/// <returns>DcValues
		/// </returns>
		protected internal virtual DcValues getDcVals()
		{
			DataView view = task.getDataView();
			Record rec = view.getCurrRec();
			int dcId = rec.getDcId(ditidx);
			DcValues dcValues = null;
			// The id -2 maps to the manager's empty choice set; any other negative id gives null.
			if (dcId == - 2)
				return clientManager.getEmptyChoice();
			if (dcId > - 1)
			{
				dcValues = view.getDcValues(dcId);
			}
			return dcValues;
		}


		/// <returns> Returns the form.
		/// </returns>
		protected internal virtual Form getForm()
		{
			return form;
		}

		/// <returns> Returns the hasVerHandler.
		/// </returns>
		protected internal virtual bool hasVerifyHandler()
		{
			return hasVerHandler;
		}

		/// <param name="aHasHandler">The hasVerHandler to set.
		/// </param>
		protected internal virtual void setVerifyHandler(bool aHasHandler)
		{
			hasVerHandler = aHasHandler;
		}

		/// <returns>Control
		/// </returns>
		protected internal virtual Control getNextCtrl()
		{
			return nextCtrl;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setPrevCtrl(Control aCtrl)
		{
			prevCtrl = aCtrl;
		}

		/// <returns>Control
		/// </returns>
		protected internal virtual Control getPrevCtrl()
		{
			return prevCtrl;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setNextCtrl(Control aCtrl)
		{
			nextCtrl = aCtrl;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void resetPrevVal()
		{
			int line = repeatable ? form.getCurrRow() : 0;

			if (line < 0)
			{
				line = 0;
			}

			prevValues[line] = null;
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool invoke()
		{
			// Focuses without tab rules.
			return invoke(false);
		}

		protected internal virtual bool invoke(bool moveByTab)
		{
			bool retVal = false;
			// Fires internal event 1005, then focuses only if execution was not stopped and no
			// setDoNotFocus call is pending; the pending flag is used up by one successful invoke.
			if (isParkable(true, moveByTab))
			{
				eventsManager.handleInternalEvent(this, 1005);
				if (!eventsManager.stopExecution() && doFocus)
				{
					guiManager.setFocus(this);
				}
				if (!doFocus)
				{
					doFocus = true; //change to default
				}
				retVal = true;
			}
			return retVal;
		} // invoke


		/// <returns>void
		/// </returns>
		protected internal virtual void setDoNotFocus()
		{
			doFocus = false;
		}

		/// <returns>Control
		/// </returns>
		protected internal virtual Control getParentTable()
		{
			return this.parentTable;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void refreshPrompt()
		{
			Property prop = getProp(57);
			// control may not have prompt
			if (prop != null)
			{
				// The prompt property holds a help line number, and that line's text is written to
				// the status bar.
				int promptLine = System.Int32.Parse(prop.getValue());
				string promptText = task.getHelpItem(promptLine);
				guiManager.writeToStatus(promptText);
			}
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool isModifiable()
		{
			bool modifiable;
			bool modifiableDB = true;
			// Editable requires property 53 and a mode other than 'E'; a field that is not
			// modifiable in the database still allows editing in mode 'C'.
			modifiable = checkProp(53, true) && !(getTask().getMode() == 'E');
			if (field != null)
				modifiableDB = field.getDbModifiable();
			return modifiable && (modifiableDB || task.getMode() == 'C');
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool isModifiableCtrlDB()
		{
			// The field's database flag is checked again, so here mode 'C' does not override it.
			bool modifiableDB = true;
			if (this.field != null)
			{
				modifiableDB = this.field.getDbModifiable();
			}

			return modifiableDB && isModifiable();
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void restoreOldValue()
		{
			// With a field, the field redisplays itself; otherwise the cached value is cleared so
			// setValue is sure to resend the current value.
			if (field != null)
			{
				this.field.updateDisplay();
			}
			else
			{
				this.resetPrevVal();
				this.setValue(this.getValue());
			}
		}


		/// <returns> Returns the isSubform.
		/// </returns>
		protected internal virtual bool isSubform()
		{
			return type == 'F';
		}

		/// <returns> void.
		/// </returns>
		protected internal virtual void initSubformTask()
		{
			if (isSubform())
			{
				MGDataTable dataFile = clientManager.getMgDataTab();
				// Looks up the subform task by the id read from the XML and registers this control
				// as that form's subform control.
				subformTask = dataFile.getTaskByID(subformTaskId);
				subformTask.getForm().setSubFormCtrl(this);
			}
		}
		/// <returns> the Task object associated with the subform
		/// </returns>
		protected internal virtual Task getSubformTask()
		{
			return subformTask;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void forceRefresh()
		{
			isForceRefresh = true;
		}

		/// <returns>Control
		/// </returns>
		protected internal virtual Control getControlFromTable()
		{
			return form.getControlFromTable(this);
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void setKeyStrokeOn(bool val)
		{
			isKeyStrokeOn = val;
		}
		protected internal virtual bool keyStrokeOn()
		{
			return isKeyStrokeOn;
		}

		protected internal virtual string getHtmlNames()
		{
			int tabSize = form.getTableSize();
			int i;
			// Produces "name_0;name_1;...;" across all table rows for a repeatable control, or
			// "name;" for a plain one.
			StringBuilder sb = new StringBuilder();
			if (isRepeatable())
			{
				for (i = 0; i < tabSize; i++)
				{
					sb.Append(getName(i));
					sb.Append(";");
				}
			}
			else
			{
				sb.Append(getName());
				sb.Append(";");
			}
			return sb.ToString();
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setHtmlId(string[] allIds)
		{
			int ctrlIdLen = isRepeatable() ? form.getTableSize() : 1;
			int i;
			int skippedDebugElements = 0;

			// Skips leading null entries, takes this control's ids from the ones that follow, and
			// nulls them. Example: [null,"5","6"] for a plain control stores "5" and leaves
			// [null,null,"6"], so the next control's call starts at "6".
			while (allIds[skippedDebugElements] == null)
				skippedDebugElements++;
			for (i = 0; i < ctrlIdLen; i++)
			{
				htmlIds[i] = allIds[i + skippedDebugElements];
				allIds[i + skippedDebugElements] = null;
			}

		}

		/// <returns>String
		/// </returns>
		protected internal virtual string getHtmlId(int line)
		{
			if (isRepeatable())
			{
				// Int32.MinValue as row maps to the first id.
				if (line > Int32.MinValue)
					return htmlIds[line];
				else
					return htmlIds[0];
			}
			else
				return htmlIds[0];
		}


		/// <returns>String
		/// </returns>
		protected internal virtual string getHtmlId()
		{
			if (isRepeatable())
				return getHtmlId(form.getCurrRow());
			else
				return getHtmlId(0);
		}


		/// <returns>void
		/// </returns>
		protected internal virtual void setCurrCssStyle(string value, int line)
		{
			currCssStyle[line] = value;
		}

		protected internal virtual void setTextArea()
		{
			this.isTextAreaCtrl = true;
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool isTextArea()
		{
			return this.isTextAreaCtrl;
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool modifiedByUser()
		{
			return this.isModifiedByUser;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setModifiedByUser(bool val)
		{
			this.isModifiedByUser = val;
		}

		/// <returns>void
		/// </returns>
		protected internal virtual void setCurrReadyOnly(bool newVal)
		{
			currReadyOnly[getLine()] = newVal;
		}

		/// <returns>bool
		/// </returns>
		protected internal virtual bool getCurrReadOnly()
		{
			return currReadyOnly[getLine()];
		}

		protected internal virtual string getSubformTaskId()
		{
			return this.subformTaskId;
		}
		/// <summary>
		/// The next computeChoice for this row rebuilds the choices because choiceLinks is null.
		/// </summary>
		public void clearRange(int line)
		{
			this.choiceDisps[line] = null;
			this.choiceLinks[line] = null;
		}

		public bool hasDispVals(int line)
		{
			// Requires property 303 and at least one computed display choice for the row.
			return getProp(303) != null && choiceDisps[line] != null && choiceDisps[line].Length > 0;
		}

		private string [] getDispVals(int line)
		{
			computeChoice(line);
			return choiceDisps[line];
		}

		private void computeChoice(int line)
		{
			// Each two-character escape is masked with "XX" of the same length, so a position in
			// the masked string is also a position in the original range text.
			String[] escapes = {"\\\\", "\\-", "\\,"};
			String[] escapeMasks = {"XX", "XX", "XX"};
			DataView view = task.getDataView();
			Record rec = view.getCurrRec();
			int dcId = rec.getDcId(ditidx);
			DcValues dcValues = view.getDcValues(dcId);
			int dcRef = getDcRef();
			String rangeExpStr = null;
			String dispRange = "";
			int firstPosition = 0;
			int lastPosition = 0;

			try
			{
			// Rebuilds only when the row has no links yet, or when a data control's record now
			// points at different data-control values.
			if (choiceLinks[line] == null || (isDataCtrl() && dcRef != dcId))
			{
				string[] dispValsArray = dcValues.getDispVals();
				//compute only once or if data control and area has changed
				Property dispRangeProp = this.getProp(303);
				Property rangeProp = getProp(45);
				if (dispRangeProp != null)
					rangeExpStr = dispRangeProp.getValue();
				if (rangeProp != null)
					dispRange = rangeProp.getValue();
				if (dispRange != null && XMLparser.rtrim(dispRange).Length == 0)
				{
					dispRange = "";
				}

				if (rangeExpStr != null && XMLparser.rtrim(rangeExpStr).Length == 0)
				{
					rangeExpStr = "";
				}

				// Display texts come from property 303 if it is not blank. Otherwise they come
				// from the range property 45 when the control is not a data control or has no
				// data-control texts. A data control with such texts gets an empty range.
				if (rangeExpStr == null || XMLparser.rtrim(rangeExpStr).Length == 0)
				{
					if (!isDataCtrl() || dispValsArray == null)
					{
						rangeExpStr = dispRange;
					}
					else if (dispValsArray != null)
					{
						dispRange = rangeExpStr = "";
					}
				}

				if (this.dataType == 'N')
				{
					// For numeric data an escaped minus becomes a plain minus before the range is
					// split.
					dispRange = XMLparser.searchAndReplace(dispRange, "\\-", "-");
				}

				string tokenizedRangeExpStr = guiManager.makePrintableTokens(rangeExpStr, '\u0002');
				string[] rangeTokens = XMLparser.tokenize(tokenizedRangeExpStr, ",");
				int noOfEntries = rangeTokens.Length;
				choiceDisps[line] = new String[noOfEntries];
				choiceLinks[line] = new string[noOfEntries];
				if (this.dataType == 'N' || this.dataType == 'D' || this.dataType == 'T')
					this.choiceNums[line] = new NUM_TYPE[noOfEntries];
				for (int i = 0; i < noOfEntries; i++)
				{
					string token = rangeTokens[i];
					// Backslashes are removed from display entries, and a trailing backslash
					// leaves one space in its place.
					bool hadTrailingEscape = token.Length > 0 && token[token.Length - 1] == '\\';
					token = XMLparser.searchAndReplace(token, "\\", "");
					if (hadTrailingEscape)
					{
						token += " ";
					}

					choiceDisps[line][i] = token;
				}

				string newRangeStr = xmlParser.searchAndReplace(dispRange, escapes, escapeMasks);
				PIC localPic = pic;
				if (field == null)
				{
					if (this.dataType == 'N' || this.dataType == 'D' || this.dataType == 'T')
					{
						localPic = null;
					}
				}

				int entryIdx = 0;
				firstPosition = 0;
				lastPosition = 0;
				// Walks the masked range comma by comma, so escaped commas do not split entries.
				// Example: "a\,b,c" masks to "aXXb,c"; the first comma is at 4, giving "a\,b" then
				// "c".
				for (; entryIdx < noOfEntries; entryIdx++)
				{
					lastPosition = firstPosition;
					//find comma
					lastPosition = newRangeStr.IndexOf(',', lastPosition);

					string dispStr, valStr;
					if (lastPosition == firstPosition)
						valStr = dispStr = "";
					else if (lastPosition == - 1)
					{
						// Running out of commas before the last display entry means the counts
						// differ. An ApplicationException does not derive from SystemException, so
						// this throw leaves computeChoice.
						if (entryIdx != noOfEntries - 1)
						{
							choiceDisps[line] = choiceLinks[line] = new String[0];
							throw new System.ApplicationException("in Control.computeChoice : " + "Number of value options does not match number of display items for control " + getName());
						}
						else
						{
							//last
							dispStr = dispRange.Substring(firstPosition);
							valStr = newRangeStr.Substring(firstPosition);
						}
					}
					else
					{
						dispStr = dispRange.Substring(firstPosition, lastPosition - firstPosition);
						valStr = newRangeStr.Substring(firstPosition, lastPosition - firstPosition);
					}
					firstPosition = lastPosition + 1;
					switch (dataType)
					{
						case 'C': 
							break;

						case 'A': 
						case 'M': 
						case 'U':
							// Characters under a lone backslash in the masked text are dropped
							// from the display text, and a backslash in the last position becomes
							// a space.
							if (valStr.IndexOf('\\') >= 0)
							{
								StringBuilder noEscapedDispStr = new StringBuilder();
								for (int j = 0; j < valStr.Length; j++)
								{
									if (valStr[j] != '\\')
									{
										noEscapedDispStr.Append(dispStr[j]);
									}
									else
									{
										// Support for a single '\' at the end.
										if (j == valStr.Length - 1)
											noEscapedDispStr.Append(' ');
									}
								}
								dispStr = noEscapedDispStr.ToString();
							}
							dispStr = guiManager.makeValueOptions(dispStr);
							choiceLinks[line][entryIdx] = dispStr;
							break;

						case 'D': 
						case 'N': 
						case 'T':
							// Without a field, a picture is built from the first numeric, date or
							// time entry and then reused for the rest; numeric data uses "N12.5".
							if (localPic == null)
							{
								if (this.dataType == 'N')
									localPic = new PIC("N12.5", 'N', clientManager, task.getCompIdx());
								else
									localPic = PIC.buildPicture(dataType, dispStr, task.getCompIdx(), clientManager);
							}
							choiceLinks[line][entryIdx] = displayConvertor.disp2mg(dispStr.Trim(), dispRange, localPic, task.getCompIdx());
							choiceNums[line][entryIdx] = new NUM_TYPE(choiceLinks[line][entryIdx], clientManager);
							break;

						case 'B': 
							// Boolean choices link to 1 minus the position: entry 0 gives "1" and
							// entry 1 gives "0".
							choiceLinks[line][entryIdx] = "" + (1 - entryIdx);
							break;

						default: 
							break;
					}
				}
				localPic = null;
				// A comma left after the last entry means more value options than display items.
				if (lastPosition != - 1 && noOfEntries != 0)
				{
					choiceDisps[line] = choiceLinks[line] = new String[0];
					throw new System.SystemException("in Control.computeChoice : " + "Number of value options does not match number of display items for control " + getName());
				}
			}
			}
			catch (SystemException e)
			{
				// Any SystemException leaves both arrays as the same empty array for this row, so
				// later lookups find no choices.
				choiceDisps[line] = choiceLinks[line] = new String[0];
				clientManager.writeErrorToLog("" + e);
			}
		} // computeChoice


		/// <returns>int
		/// </returns>
		private int getIndexOfChoice(string mgVal, int line, bool isNull)
		{
		  DcValues dcValues = getDcVals();

		  //if data control for this control has changed between if statements we will have in trouble!!!
		  computeChoice(line);
		  // Choices are computed first, so the lookup compares the value with this row's current
		  // links and numeric values.
		  return dcValues.getIndexOf(mgVal, isNull, choiceLinks[line], choiceNums[line]);
		}


		private string getLinkValue(int idx, int line)
		{
		  //if data control for this control has changed between if statements we will have in trouble!!!
		  if (idx >= 0)
		  {
			DcValues dcValues = getDcVals();
			return dcValues.getLinkValue(idx);
		  }
		  else
		  {
			computeChoice(line);
			return choiceLinks[line][ - idx - 1];
		  }
		}


		protected internal bool isChoiceNull(int idx)
		{
			// Only data-control entries can be null; negative indexes into the range choices
			// always give false.
			if (idx >= 0)
			{
				DcValues dcValues = getDcVals();
				return dcValues.isNull(idx);
			}
			return false;
		}

		protected internal bool isInteractiveUpdate()
		{
			return interactiveUpdate;
		}

		protected internal void setInteractiveUpdate(bool val)
		{
			this.interactiveUpdate = val;
		}
	}
}
