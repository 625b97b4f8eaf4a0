/*
 * Represents one numbered display property owned by a task, form or control. It parses the
 * property's id, value, expression and extra data from the shared XML parser. It assigns a type
 * code from the id, and it converts and renders the current value as GUI commands sent through the
 * GUI manager. A property is built, filled with fillData while the parser sits on its tag, and
 * then read with getValue or pushed to the screen with refreshDisplay. refreshDisplay recomputes
 * the value, compares it with the last value sent for that row, and sends only changed values,
 * apart from a few ids that always re-render. Nested helper classes keep hyperlink parts and CSS
 * style arguments taken from the "extra" attribute.
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	/// <summary>
	/// The parent kind in parentType decides which cast of parentObj is used, whether prevValues is
	/// created, and which ids refreshDisplay renders.
	/// </summary>
	internal class Property
	{
		/// <summary>
		/// Parent kind codes stored in parentType; setDataType, setValue and refreshDisplay switch
		/// on them to cast parentObj to Task, Form or Control.
		/// </summary>
		protected internal const char PARENT_TYPE_TASK = 'T';
		protected internal const char PARENT_TYPE_FORM = 'F';
		protected internal const char PARENT_TYPE_CONTROL = 'C';
		
		/// <summary>
		/// Only the property ids this class treats by name have constants here; other ids appear as
		/// bare literals in the switches below.
		/// </summary>
		private const int PROP_TABLE_SIZE = 3;
		private const int PROP_HYPERLINK = 14;
		private const int PROP_VALUE = 19;
		private const int PROP_LEFT = 21;
		private const int PROP_TOP = 22;
		private const int PROP_WIDTH = 23;
		private const int PROP_HEIGHT = 24;
		private const int PROP_STATUS = 42;
		private const int PROP_DATA = 43;
		private const int PROP_DISPLAY_LIST = 45;
		private const int PROP_NAME = 46;
		private const int PROP_COLOR = 51;
		private const int PROP_MODIFIABLE = 53;
		private const int PROP_HELP = 56;
		private const int PROP_VISIBLE = 61;
		private const int PROP_ENABLED = 62;
		private const int PROP_ALIGNMENT = 65;
		private const int PROP_MASK = 82;
		private const int PROP_DATA_TYPE = 83;
		private const int PROP_RANGE = 98;
		private const int PROP_CONTAINER_TABLE = 208;
		private const int PROP_NUMERIC_ATTR = 217;
		private const int PROP_CSS_CLASS = 261;
		private const int PROP_CSS_CLASS_2 = 262;
		private const int PROP_CSS_CLASS_3 = 263;
		private const int PROP_CSS_STYLE = 264;
		private const int PROP_CSS_STYLE_2 = 265;
		private const int PROP_CSS_STYLE_3 = 266;
		private const int PROP_ITEM_LIST = 303;
		private const int PROP_FORM_TITLE = 311;
		private const int PROP_EDITABLE = 315;
		
		/// <summary>
		/// Command codes passed as the first argument of addCSCommand; each code is paired with its
		/// own layout of the values array built in refreshDisplay and its helpers.
		/// </summary>
		private const int CMD_SET_COLOR = 6;
		private const int CMD_SET_VISIBLE = 7;
		private const int CMD_SET_VISIBILITY = 9;
		private const int CMD_SET_DISABLED = 10;
		private const int CMD_SET_READONLY = 11;
		private const int CMD_SET_POSITION = 12;
		private const int CMD_SET_HELP = 13;
		private const int CMD_SET_MENU_HELP = 14;
		private const int CMD_SET_ATTRIBUTE = 15;
		private const int CMD_SET_NUMERIC_ATTR = 16;
		private const int CMD_SET_MAX_LENGTH = 17;
		private const int CMD_SET_HYPERLINK = 19;
		private const int CMD_SET_TITLE = 20;
		private const int CMD_SET_DIV_POS = 21;
		private const int CMD_SET_STATUS = 22;
		private const int CMD_SET_FORM_CLASS = 23;
		private const int CMD_SET_BG_COLOR = 24;
		private const int CMD_SET_STYLE = 25;
		private const int CMD_SET_CLASS = 26;
		
		/// <summary>
		/// Length limits passed to Expression.evaluate; computeValue uses the larger limit only for
		/// the mask property.
		/// </summary>
		private const int MAX_STRING_SIZE = 255;
		private const int MAX_BLOB_SIZE = 65535;
		
		/// <summary>
		/// Always equal to id, because setId writes both fields together.
		/// </summary>
		private int hashKey;
		/// <summary>
		/// Int32.MinValue marks "no id yet"; setDataType logs and returns while id still holds it.
		/// </summary>
		private int id = Int32.MinValue;
		/// <summary>
		/// Stays 0 until setDataType runs; setValue checks for 0 and computes the type lazily.
		/// </summary>
		private char dataType;
		private String value_Renamed;
		/// <summary>
		/// Holds a HyperExtraInfo for the hyperlink id, a StyleExtraInfo for CSS style ids, a
		/// string for the container table id, or whatever the fourth constructor received.
		/// </summary>
		private Object extraInfo;
		private PIC pic;
		private Expression exp;
		private Object parentObj;
		private char parentType;
		/// <summary>
		/// Starts empty, so buildStylesString adds nothing ahead of the computed styles until
		/// setExternalStyle is called.
		/// </summary>
		private String externalStyle = "";
		
		/// <summary>
		/// Last value sent to the GUI for each row. It has table-size slots for a repeatable
		/// control, one slot otherwise, and stays null for task parents.
		/// </summary>
		private String[] prevValues;
		/// <summary>
		/// Properties that refreshDisplayCSS force-refreshes on the same line after sending its own
		/// command.
		/// </summary>
		private ArrayList connectedProps;
		
		private readonly ClientManager clientManager;
		private readonly GUIManager guiManager;
		private readonly XMLparser xmlParser;
		
		/// <summary>
		/// Only caches the managers. id stays Int32.MinValue and parentType stays 0, so fillData
		/// must later supply the parent and the id.
		/// </summary>
		protected internal Property(ClientManager clientManager_)
		{
			clientManager = clientManager_;
			guiManager = clientManager.getGUIManager();
			xmlParser = clientManager.getXMLParser();
		}
		
		/// <summary>
		/// Order matters: setDataType needs both the id and the parent to get compIdx, and
		/// initPrevValues needs the parent's repeatable state and its form's table size.
		/// </summary>
		protected internal Property(int cId, Object cParentObj, char parType, ClientManager clientManager_)
			: this(clientManager_)
		{
			setId(cId);
			parentObj = cParentObj;
			parentType = parType;
			setDataType();
			initPrevValues();
		}
		
		/// <summary>
		/// setValue runs after the chained constructor has set the data type, so the matching
		/// conversion branch is taken.
		/// </summary>
		protected internal Property(int cId, Object cParentObj, char parType, String val, ClientManager clientManager_)
			: this(cId, cParentObj, parType, clientManager_)
		{
			setValue(val);
		}
		
		/// <summary>
		/// Stores the extra object without setting a value; value_Renamed stays null until set
		/// later.
		/// </summary>
		protected internal Property(int cId, Object cParentObj, char parType, Object extraInfo_, ClientManager clientManager_)
			: this(cId, cParentObj, parType, clientManager_)
		{
			extraInfo = extraInfo_;
		} // Propery
		
		/* ================================= initialization =============================== */
		
		private void  setId(int cId)
		{
			id = cId;
			hashKey = id;
		}
		
		/// <summary>
		/// Sizes the per-row cache. For example, a repeatable control on a form whose table size is
		/// 10 gets 10 null slots. A task parent matches no case and leaves prevValues null.
		/// </summary>
		private void  initPrevValues()
		{
			int i, iMaxSize;
			Control ctrl;
			
			switch (parentType)
			{
				
				case PARENT_TYPE_CONTROL: 
					ctrl = (Control)parentObj;
					if (ctrl.isRepeatable())
					{
						iMaxSize = ctrl.getForm().getTableSize();
					}
					else
					{
						iMaxSize = 1;
					}
					
					prevValues = new String[iMaxSize];
					
					for (i = 0; i < iMaxSize; i++)
					{
						prevValues[i] = null;
					}
					break;
				
				case PARENT_TYPE_FORM: 
					prevValues = new String[]{null};
					break;
			}
		}
		
		/// <summary>
		/// Reads this property's attributes from the parser's current position up to the next
		/// TAG_TERM. It applies them through initElements, then leaves the parser just past the
		/// terminator for the next element. A parent passed here is adopted only when none was set
		/// by a constructor.
		/// </summary>
		protected internal virtual void  fillData(Object parentRef, char parType, Task task)
		{
			int iEnd;
			ArrayList tokensVector;
			String propXml;
			
			// The terminator is searched from the current index, so the parser must already point
			// at this property's tag.
			iEnd = xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_TERM, xmlParser.getCurrIndex());
			if (parentObj == null && parentRef != null)
			{
				parentObj = parentRef;
				parentType = parType;
			}
			
			// A missing terminator (-1) only logs; the parser index is left unchanged.
			if (iEnd != - 1 && iEnd < xmlParser.getXMLdata().Length)
			{
				propXml = xmlParser.getXMLsubstring(iEnd);
				// Advancing past the prop tag name first means the second getXMLsubstring call
				// below returns only the attribute text to tokenize.
				xmlParser.add2CurrIndex(propXml.IndexOf(ConstInterface.MG_TAG_PROP) + ConstInterface.MG_TAG_PROP.Length);
				
				tokensVector = XMLparser.getTokens(xmlParser.getXMLsubstring(iEnd), ConstInterface.XML_ATTR_DELIM);
				clientManager.writeDevToLog("in Prop.FillData(): " + tokensVector.ToString());
				initElements(tokensVector, task);
				// Moves past the terminator so the next fillData or parse step starts on the
				// following element.
				xmlParser.setCurrIndex(iEnd + ConstInterface.TAG_TERM.Length);
				
				// Only control parents get their parsed id and value pushed into the Control.
				if (parentType == PARENT_TYPE_CONTROL)
				{
					setControlAttributes();
				}
			}
			else
			{
				clientManager.writeErrorToLog("in Property.FillData() out of string bounds");
			}
		} // fillData()
		
		/* ================================== data filling =============================== */
		
		private void  initElements(ArrayList tokensVector, Task task)
		{
			String tagId, tagVal;
			
			for (int i = 0; i < tokensVector.Count; i = i + 2)
			{
				tagId = (String) tokensVector[i];
				tagVal = (String) tokensVector[i + 1];
				
				if (tagId.Equals(ConstInterface.MG_ATTR_ID))
				{
					// A new id resets hashKey and recomputes the data type and PIC.
					setId(XMLparser.getInt(tagVal));
					setDataType();
				}
				else if (tagId.Equals(ConstInterface.MG_ATTR_VALUE))
				{
					int tableSize = 0;
					value_Renamed = xmlParser.ChangeSpecial(tagVal);
					// A non-zero table size goes to the task's form, and continue skips the rest
					// of the step. Zero falls through and is kept only as the stored value;
					// non-numeric text makes Int32.Parse throw.
					if (id == PROP_TABLE_SIZE)
					{
						if ((tableSize = Int32.Parse(value_Renamed)) != 0)
						{
							task.getForm().setTableSize(tableSize);
							continue;
						}
					}
					// For CSS style ids the value is the list of style names; the helper is
					// created lazily, so whether value or extra comes first does not matter.
					if (isStyleCssProp())
					{
						if (extraInfo == null)
							extraInfo = new StyleExtraInfo(this);
						((StyleExtraInfo) extraInfo).setStyles(value_Renamed);
					}
				}
				else if (tagId.Equals(ConstInterface.MG_ATTR_EXP))
				{
					int expId;
					expId = XMLparser.getInt(tagVal);
                    // With no task the expression id is ignored and exp keeps any earlier value.
                    if (task != null)
                    {
					    exp = task.getExpById(expId);
                    }
					// The help property's type depends on whether it has an expression, so the
					// type is recomputed now that exp is set.
					if ((exp != null) && (id == PROP_HELP))
					{
						setDataType();
					}
				}
				else if (tagId.Equals(ConstInterface.MG_ATTR_EXTRA))
				{
					// How the extra attribute is read depends on the id already parsed: hyperlink
					// parts, CSS style arguments, or the container table's class name.
					if (id == PROP_HYPERLINK)
					{
						if (extraInfo == null)
							extraInfo = new HyperExtraInfo(this);
						((HyperExtraInfo) extraInfo).fillHyperExtraInfo(tagVal, task);
					}
					else if (isStyleCssProp())
					{
						if (extraInfo == null)
							extraInfo = new StyleExtraInfo(this);
						((StyleExtraInfo) extraInfo).fillArgs(tagVal, task);
					}
					else if (id == PROP_CONTAINER_TABLE)
					{
						//container Table Class
						if (extraInfo == null)
							extraInfo = tagVal.Clone();
					}
				}
				else if (!tagId.Equals(ConstInterface.MG_ATTR_NAME))
				{
					clientManager.writeErrorToLog("There is no such tag in Property class. Insert case to Property.initElements for " + tagId);
				}
			}
		} // initElements()
		
		/// <summary>
		/// Maps the id to a type code and builds a PIC only for ids typed 'N'. pic is cleared
		/// first, so other ids never keep an old PIC. An id with no case logs and leaves dataType
		/// as it was.
		/// </summary>
		private void  setDataType()
		{
			int compIdx = 0;
			
			switch (parentType)
			{
				
				case PARENT_TYPE_CONTROL: 
					compIdx = ((Control) parentObj).getTask().getCompIdx();
					break;
				
				case PARENT_TYPE_FORM: 
					compIdx = ((Form) parentObj).getTask().getCompIdx();
					break;
				
				case PARENT_TYPE_TASK: 
					compIdx = ((Task) parentObj).getCompIdx();
					break;
			}
			
			pic = null;
			
			if (id == System.Int32.MinValue)
			{
				clientManager.writeErrorToLog("To fill dataType member in Property.FillDataType must id!=" + System.Int32.MinValue);
				return ;
			}
			
			switch (id)
			{
				
				case 52: 
				case PROP_MODIFIABLE: 
				case PROP_VISIBLE: 
				case PROP_ENABLED: 
				case 71: 
				case 85: 
				case 147: 
				case 198: 
				case 200: 
				case 201: 
				case 202: 
				case 203: 
				case 204: 
				case 205: 
				case 206: 
				case PROP_CONTAINER_TABLE: 
				case 216: 
				case 226: 
				case 233: 
				case 269: 
				case 286: 
				case PROP_EDITABLE: 
				case 446: 
					dataType = 'B';
					break;
				
				
				case PROP_HYPERLINK: 
				case PROP_VALUE: 
				case PROP_STATUS: 
				case PROP_DISPLAY_LIST: 
				case PROP_NAME: 
				case 59: 
				case PROP_ALIGNMENT: 
				case PROP_DATA_TYPE: 
				case 197: 
				case 199: 
				case 207: 
				case 234: 
				case PROP_CSS_CLASS: 
				case PROP_CSS_CLASS_2: 
				case PROP_CSS_CLASS_3: 
				case PROP_CSS_STYLE: 
				case PROP_CSS_STYLE_2: 
				case PROP_CSS_STYLE_3: 
				case PROP_ITEM_LIST: 
				case 440: 
					dataType = 'A';
					break;
				
				
				case PROP_MASK: 
				case PROP_RANGE: 
				case PROP_FORM_TITLE: 
					dataType = 'U';
					break;
				
				
				case PROP_TABLE_SIZE: 
				case PROP_LEFT: 
				case PROP_TOP: 
				case PROP_WIDTH: 
				case PROP_HEIGHT: 
				case PROP_COLOR: 
				case 54: 
				case PROP_HELP: 
				case 57: 
				case 58: 
				case PROP_NUMERIC_ATTR: 
				case 314: 
				case 457: 
					// The help property holds a string when it has an expression and a number
					// otherwise.
					if (id == PROP_HELP && exp != null)
					{
						dataType = 'U';
					}
					else
					{
						dataType = 'N';
						pic = new PIC("N6", 'N', clientManager, compIdx);
					}
					break;
				
				
				case 97: 
					dataType = ' ';
					break;
				
				
				// The data property takes its type from the owning control, so this branch assumes
				// a control parent.
				case PROP_DATA: 
					dataType = ((Control) parentObj).getDataType();
					break;
				
				
				default:
					clientManager.writeErrorToLog("in Property.setDataType() no case for: " + id);
					break;
				
			}
		}
		
		/// <summary>
		/// Called at the end of fillData to copy parsed attributes into the control. Data type and
		/// container table read value_Renamed[0], so their values must be non-empty.
		/// </summary>
		private void  setControlAttributes()
		{
			Control ctrl;
			
			if (parentObj == null || parentType != PARENT_TYPE_CONTROL)
			{
				clientManager.writeErrorToLog("in Property.setControlAttributes() there is no parent or the parent is not a control");
				return ;
			}
			
			ctrl = (Control) parentObj;
			
			switch (id)
			{
				
				case PROP_DATA_TYPE: 
					ctrl.setDataType(value_Renamed[0]);
					break;
				
				case PROP_CONTAINER_TABLE: 
					// A first character of '0' means not repeatable; any other character makes the
					// control repeatable.
					ctrl.setRepeatable(!(value_Renamed[0] == '0'));
					break;
				
				case PROP_MASK: 
					ctrl.setPicStr(value_Renamed, exp);
					break;
				
				case PROP_RANGE: 
					// getValue is used rather than the stored field so that an expression is
					// evaluated first.
					ctrl.setRange(getValue());
					break;
				
				case PROP_NAME: 
					ctrl.setControlName(value_Renamed);
					break;
				
				// An expression takes priority; a field is bound only when there is no expression
				// and a value was parsed.
				case PROP_DATA: 
					if (exp != null)
						ctrl.setValExp(exp);
					else if (value_Renamed != null)
						ctrl.setField(getValue());
					break;
				
				case PROP_VALUE: 
					ctrl.setValue(value_Renamed);
					break;
				
				default: 
					break;
				
			}
		}
		
		/* ================================== public read/write accessors ==================================== */
		
		protected internal virtual Object getParentObj()
		{
			return parentObj;
		}

		protected internal virtual char getParentType()
		{
            return parentType;
        }
		
		protected internal virtual int getID()
		{
			return id;
		}
		
		/* =================================== data acessors =========================================== */
		
		protected internal virtual void  setValue(String mgVal)
		{
			int compIdx = 0;
			
			switch (parentType)
			{
				
				case PARENT_TYPE_CONTROL: 
					compIdx = ((Control) parentObj).getTask().getCompIdx();
					break;
				
				case PARENT_TYPE_FORM: 
					compIdx = ((Form) parentObj).getTask().getCompIdx();
					break;
				
				case PARENT_TYPE_TASK: 
					compIdx = ((Task) parentObj).getCompIdx();
					break;
			}
			
			if (id == PROP_DATA)
				return ;
			
			// A type of 0 means setDataType has not succeeded yet; if the id is still unset it
			// stays 0 and the default branch throws.
			if (dataType == 0)
			{
				setDataType();
			}
			
			switch (dataType)
			{
				
				case 'N': 
					if (mgVal == null)
						mgVal = "FF00000000000000000000000000000000000000";
					value_Renamed = clientManager.getDisplayConvertor().mg2disp(mgVal, "", pic, compIdx);
					break;
				
				case 'A': 
				case 'O': 
				case 'U': 
				case 'V': 
					value_Renamed = mgVal;
					break;
				
				case 'B': 
					if (mgVal == null)
						mgVal = "0";
					value_Renamed = mgVal;
					break;
				
				default: 
					throw new System.ApplicationException("in Property.setValue() illegal data type: " + dataType);
				
			}
		}
		
		/// <summary>
		/// For a repeatable control it refreshes every row from 0 through the form's last valid
		/// row; for example, a last valid row of 4 gives five calls. Form and task parents do
		/// nothing.
		/// </summary>
		protected internal virtual void  refreshColumn(bool forceRefresh)
		{
			if (parentType == PARENT_TYPE_CONTROL)
			{
				Control control = (Control) parentObj;
				if (control.isRepeatable())
				{
					int col, currForm_lastValidRow = control.getForm().getLastValidRow();
					for (col = 0; col <= currForm_lastValidRow; col++)
					{
						refreshDisplay(forceRefresh, col);
					}
				}
				else
					refreshDisplay(forceRefresh);
			}
		}
		
		/// <summary>
		/// Int32.MinValue tells the two-argument overload to use the form's current row, or row 0
		/// for a non-repeatable control.
		/// </summary>
		protected internal virtual void  refreshDisplay(bool forceRefresh)
		{
			refreshDisplay(forceRefresh, Int32.MinValue);
		}
		
		/// <summary>
		/// Renders the current value as GUI commands. It skips ids that are never shown for this
		/// parent kind, recomputes the value, skips values that have not changed unless forced,
		/// records the value sent, builds the commands for the id, and sends the batch at the end.
		/// An early return inside the switch sends nothing.
		/// </summary>
		protected internal virtual void  refreshDisplay(bool forceRefresh, int currLine)
		{
			GUICmdsCollection cmdsBuf = new GUICmdsCollection(guiManager);
			Control control;
			Form form;
			String buttonHelpItem;
			Object[] values = null;
			Task task;
			Property compProp = null;
			bool readOnly;
			String url;
			int line;
			PIC ctrlPic;
			String formPropVal;
			GUICommands tempGuiCmds;
			Control parentTable;
			Property tableVisibleProp, hyperlinkProp;
			String bodyDir, link, target, frame, args;
			
			if (value_Renamed == null && exp == null)
			{
				clientManager.writeErrorToLog("in Property.refreshDisplay() null value and expression");
				return ;
			}
			
			// These per-parent lists name ids that refreshDisplay never renders, even when forced.
			switch (parentType)
			{
				
				case PARENT_TYPE_CONTROL: 
					switch (id)
					{
						case PROP_VALUE: 
						case PROP_DATA: 
						case PROP_NAME: 
						case 52: 
						case 54: 
						case 57: 
						case 58: 
						case 59: 
						case 71: 
						case PROP_DATA_TYPE: 
						case 85: 
						case 97: 
						case PROP_RANGE: 
						case PROP_CONTAINER_TABLE: 
						case 216: 
						case 234: 
						case 269: 
						case 314: 
							return ;
					}
					break;
				
				case PARENT_TYPE_FORM: 
					switch (id)
					{
						case PROP_TABLE_SIZE: 
						case 54: 
						case PROP_CSS_STYLE: 
							return ;
					}
					break;
				
				case PARENT_TYPE_TASK: 
					switch (id)
					{
						case 197: 
						case 198: 
						case 199: 
						case 200: 
						case 201: 
						case 202: 
						case 203: 
						case 204: 
						case 205: 
						case 206: 
						case 207: 
						case 226: 
						case 233: 
							return ;
					}
					break;
			}
			
			// A property made with the one-argument constructor and filled later has no cache yet,
			// so it is built here.
			if (prevValues == null)
				initPrevValues();
			
			// The value is recomputed before the comparison, so a changed expression result counts
			// as a change.
			computeValue();
			switch (parentType)
			{
				
				case PARENT_TYPE_CONTROL: 
					control = (Control) parentObj;
					form = control.getForm();
					task = control.getTask();
					if (id == PROP_MASK && exp != null)
					{
						control.computePIC(value_Renamed);
					}
					
					// An explicit line is used as given and must lie inside prevValues.
					if (currLine == Int32.MinValue)
					{
						if (control.isRepeatable())
							line = form.getCurrRow();
						else
							line = 0;
					}
					else
						line = currLine;
					
					// Unchanged values are skipped unless forced, except for modifiable, editable,
					// visible, CSS style and CSS class, which are always re-sent.
					if (!forceRefresh)
					{
						if (value_Renamed == prevValues[line] || (value_Renamed != null && value_Renamed.Equals(prevValues[line])))
						{
							if (id != PROP_MODIFIABLE && id != PROP_EDITABLE && id != PROP_VISIBLE && id != PROP_CSS_STYLE && id != PROP_CSS_CLASS)
								return ;
						}
					}
					
					if (task.isAborting())
					{
						return ;
					}
					
					// Recorded before the id switch, so a later early return, for example while
					// the form is not yet refreshed, still counts as sent; the next refresh with
					// the same value that is not forced is skipped.
					prevValues[line] = value_Renamed;
					switch (id)
					{
						
						case PROP_COLOR: 
							changeCtrlColor(cmdsBuf, control);
							break;
						
						// Controls other than 'O' send nothing until the form has been refreshed.
						// A repeatable control inside a hidden table is forced to "0", and the
						// cache is updated to match.
						case PROP_VISIBLE: 
							control.resetJSParkTimestamp();
							if (control.getType() != 'O' && !form.formRefreshed())
								return ;
							
							if (control.isRepeatable())
							{
								parentTable = control.getParentTable();
								if (parentTable != null)
								{
									tableVisibleProp = parentTable.getProp(PROP_VISIBLE);
									if (tableVisibleProp != null && !tableVisibleProp.getValueBoolean() && DisplayConvertor.toBoolean(value_Renamed))
									{
										value_Renamed = "0";
										prevValues[line] = value_Renamed;
									}
								}
							}
							
							// Type 'R' gets a "visible"/"hidden" attribute string; all other types
							// get a boolean. Type 'A' also updates its borders and the form's
							// table visibility.
							if (control.getType() != 'R')
							{
								values = new Object[]{Int32.Parse(control.getHtmlId()), DisplayConvertor.toBoolean(value_Renamed)};
								cmdsBuf.addCSCommand(CMD_SET_VISIBLE, values);
								if (control.getType() == 'A')
								{
									guiManager.updateBordersVisibility(control, getLogicalCTRLattribute("visible", "hidden"));
									form.changeTableVisibility(DisplayConvertor.toBoolean(value_Renamed), control);
								}
							}
							else
							{
								values = new Object[]{Int32.Parse(control.getHtmlId()), getLogicalCTRLattribute("visible", "hidden")};
								cmdsBuf.addCSCommand(CMD_SET_VISIBILITY, values);
							}
							break;
						
						// A hyperlink control's link is re-rendered first, because the hyperlink
						// branch builds a dead link when the control is disabled. The command
						// carries the inverse of the enabled value.
						case PROP_ENABLED: 
							control.resetJSParkTimestamp();
							hyperlinkProp = control.getProp(PROP_HYPERLINK);
							if (control.getType() == 'H' && hyperlinkProp != null)
							{
								hyperlinkProp.refreshDisplay(true);
							}
							if (control.getType() != 'O' && !form.formRefreshed())
								return ;
							
							values = new Object[]{Int32.Parse(control.getHtmlId()), !DisplayConvertor.toBoolean(value_Renamed)};
							cmdsBuf.addCSCommand(CMD_SET_DISABLED, values);
							break;
						
						// For text controls, read-only is true when this property is false or the
						// paired modifiable/editable property is false. For example, modifiable
						// "1" with editable "0" gives read-only. No command is sent when unlocking
						// in task mode 'E', when the state already matches, or while the form is
						// in its own refreshDisplay.
						case PROP_MODIFIABLE: 
						case PROP_EDITABLE: 
							if (id == PROP_EDITABLE)
								control.resetJSParkTimestamp();
							
							if (control.getType() == 'T')
							{
								if (id == PROP_EDITABLE)
									compProp = control.getProp(PROP_MODIFIABLE);
								else
									compProp = control.getProp(PROP_EDITABLE);
								
								readOnly = !DisplayConvertor.toBoolean(value_Renamed);
								if (!readOnly && compProp != null)
									readOnly = !compProp.getValueBoolean();
								
								if (!((!readOnly && task.getMode() == 'E') || control.getCurrReadOnly() == readOnly || control.getForm().inRefreshDisplay()))
								{
									control.setCurrReadyOnly(readOnly);
									values = new Object[]{Int32.Parse(control.getHtmlId()), "readonly", readOnly};
									cmdsBuf.addCSCommand(CMD_SET_READONLY, values);
								}
							}
							break;
						
						case PROP_LEFT: 
						case PROP_TOP: 
						case PROP_WIDTH: 
						case PROP_HEIGHT: 
							setPositionAttribute(cmdsBuf, control, line);
							break;
						
						// Without an expression the value is a number used to look up the task's
						// help item; with one, the value is the help text. Menu controls are
						// addressed by name for the line.
						case PROP_HELP: 
							if (exp == null)
								buttonHelpItem = control.getTask().getHelpItem(Int32.Parse(value_Renamed));
							else
								buttonHelpItem = value_Renamed;
							
							if (control.getType() == 'M')
							{
								values = new Object[]{control.getName(line), buttonHelpItem};
								cmdsBuf.addCSCommand(CMD_SET_MENU_HELP, values);
							}
							else
							{
								values = new Object[]{Int32.Parse(control.getHtmlId()), buttonHelpItem};
								cmdsBuf.addCSCommand(CMD_SET_HELP, values);
							}
							break;
						
						// Accepts C, L or R in either case; any other value logs and sends
						// nothing.
						case PROP_ALIGNMENT: 
							values = new Object[]{Int32.Parse(control.getHtmlId()), "align", null};
							
							if (value_Renamed.ToUpper().Equals("C".ToUpper()))
							{
								values[2] = "center";
							}
							else if (value_Renamed.ToUpper().Equals("L".ToUpper()))
							{
								values[2] = "left";
							}
							else if (value_Renamed.ToUpper().Equals("R".ToUpper()))
							{
								values[2] = "right";
							}
							else
							{
								clientManager.writeErrorToLog("Property.refreshDisplay() not possible aligment:" + value_Renamed);
								return ;
							}
							
							cmdsBuf.addCSCommand(CMD_SET_ATTRIBUTE, values);
							break;
						
						// The range is stored even before the form is refreshed; the displayed
						// list is cleared and redrawn only after refresh, and only when the line
						// has no display values.
						case PROP_DISPLAY_LIST: 
							if (control.isOptListCtrl() && (!control.isDataCtrl() || control.hasDispVals(line) || (control.getProp(PROP_ITEM_LIST) != null && task.getDataView().getCurrRec() != null && task.getDataView().getCurrRec().inRecompute())))
							{
								control.setRange(value_Renamed);
								if (!form.formRefreshed())
									return ;
								if (!control.hasDispVals(line))
								{
									control.clearRange(line);
									control.refreshDispRange(cmdsBuf);
								}
							}
							break;
						
						// Same conditions as the display list, but nothing is stored before the
						// form is refreshed.
						case PROP_ITEM_LIST: 
							if (control.isOptListCtrl() && (!control.isDataCtrl() || control.hasDispVals(line) || (task.getDataView().getCurrRec() != null && task.getDataView().getCurrRec().inRecompute())))
							{
								if (!form.formRefreshed())
									return ;
								control.clearRange(line);
								control.refreshDispRange(cmdsBuf);
							}
							break;
						
						case PROP_NUMERIC_ATTR: 
							values = new Object[]{Int32.Parse(control.getHtmlId()), Int32.Parse(value_Renamed)};
							cmdsBuf.addCSCommand(CMD_SET_NUMERIC_ATTR, values);
							break;
						
						// Text controls get a max length unless the PIC attribute is 'O' or 'V',
						// and a text direction unless it is 'N'. Type 'S' gets a direction style
						// only when the window body is right-to-left.
						case PROP_MASK: 
							ctrlPic = control.getPIC();
							switch (control.getType())
							{
								case 'T': 
									if (form.formRefreshed())
									{
										if (ctrlPic.getAttr() != 'O' && ctrlPic.getAttr() != 'V')
										{
											values = new Object[]{Int32.Parse(control.getHtmlId()), ctrlPic.getMaskLength()};
											cmdsBuf.addCSCommand(CMD_SET_MAX_LENGTH, values);
										}
										if (ctrlPic.getAttr() != 'N')
										{
											values = new Object[]{Int32.Parse(control.getHtmlId()), "dir", ctrlPic.isHebrew() ? "rtl" : "ltr"};
											cmdsBuf.addCSCommand(CMD_SET_ATTRIBUTE, values);
										}
									}
									break;
								
								case 'S': 
									values = new Object[]{Int32.Parse(control.getHtmlId()), "style.direction", null};
									bodyDir = guiManager.getBodyDirection(guiManager.getCurrWnd());
									if (bodyDir != null && bodyDir.Equals("rtl"))
									{
										values[2] = bodyDir;
										cmdsBuf.addCSCommand(CMD_SET_ATTRIBUTE, values);
									}
									break;
							}
							break;
						
						// Only 'H' controls render links. When enabled, the URL is built from the
						// hyperlink parts, any arguments follow "&ARGUMENTS=", and the target is
						// the frame or "_blank". For example, URL "x" with arguments "a" gives
						// "x&ARGUMENTS=a".
						case PROP_HYPERLINK: 
							if (control.getType() != 'H')
								return ;
							
							frame = null;
							args = "";
							if (control.checkProp(PROP_ENABLED, true))
							{
								if (extraInfo != null)
									url = ((HyperExtraInfo) extraInfo).buildUrl(value_Renamed);
								else
									url = value_Renamed;
								
								if (extraInfo != null && ((HyperExtraInfo) extraInfo).Args != null)
								{
									args = ((HyperExtraInfo) extraInfo).Args.toURL(((HyperExtraInfo) extraInfo).isMagicURL());
									link = url + "&ARGUMENTS=";
								}
								else
									link = url;
								
								if (extraInfo != null)
									frame = ((HyperExtraInfo) extraInfo).getFrame();
								
								if (frame != null)
									target = frame;
								else
									target = "_blank";
							}
							else
							{
								link = "javascript:void(0)";
								target = "";
							}
							
							// A void link always opens in "_self", whatever target was chosen
							// above; the check ignores case and surrounding spaces.
							if (link != null && link.Trim().ToUpper().Equals("javascript:void(0)".ToUpper()))
								target = "_self";
							
							link += args;
							values = new Object[]{Int32.Parse(control.getHtmlId()), link, target};
							cmdsBuf.addCSCommand(CMD_SET_HYPERLINK, values);
							break;
						
						// The current CSS value is stored on the control for the line. A class
						// waits for the form refresh on non-'O' controls, while a style is always
						// sent.
						case PROP_CSS_CLASS: 
						case PROP_CSS_STYLE: 
							control.resetJSParkTimestamp();
							control.setCurrCssStyle(value_Renamed, line);
							if (id == PROP_CSS_CLASS && control.getType() != 'O' && !form.formRefreshed())
								return ;
							refreshDisplayCSS(line);
							break;
						
						// The secondary CSS ids only reset the control's timestamp here and send
						// no command.
						case PROP_CSS_CLASS_2: 
						case PROP_CSS_CLASS_3: 
						case PROP_CSS_STYLE_2: 
						case PROP_CSS_STYLE_3: 
							control.resetJSParkTimestamp();
							break;
						
						// Unhandled control ids log and return without sending anything built so
						// far.
						default: 
							clientManager.writeErrorToLog("property not handled in Property.refreshDisplay() control property: " + (id));
							return ;
						
					}
					
					break;
				
				// Form properties use a single cache slot, which is updated before the abort
				// check, unlike the control branch.
				case PARENT_TYPE_FORM: 
					if (!forceRefresh && (value_Renamed == prevValues[0] || (value_Renamed != null && value_Renamed.Equals(prevValues[0]))))
					{
						return ;
					}
					
					prevValues[0] = value_Renamed;
					form = (Form) parentObj;
					task = form.getTask();
					
					if (task.isAborting())
					{
						return ;
					}
					
					switch (id)
					{
						
						// The title is sent only when the task does not take this property from
						// its parent.
						case PROP_NAME: 
						case PROP_FORM_TITLE: 
							
							bool titleVisible = true;
							titleVisible = !task.inheritPropertyFromParent(id);
							
							if (titleVisible)
								cmdsBuf.addCSCommand(CMD_SET_TITLE, new Object[]{value_Renamed});
							break;
						
						// Left and top each send both coordinates, reading the other one from the
						// form and defaulting to "0" when it is missing or empty.
						case PROP_LEFT: 
							
							formPropVal = getFormPropVal(form, PROP_TOP, "0");
							
							values = new Object[]{1, Int32.Parse(value_Renamed), Int32.Parse(formPropVal)};
							cmdsBuf.addCSCommand(CMD_SET_DIV_POS, values);
							break;
						
						
						case PROP_TOP: 
							
							formPropVal = getFormPropVal(form, PROP_LEFT, "0");
							
							values = new Object[]{1, Int32.Parse(formPropVal), Int32.Parse(value_Renamed)};
							cmdsBuf.addCSCommand(CMD_SET_DIV_POS, values);
							break;
						
						
						// Width and height each send both sizes; a missing partner value comes
						// from the GUI manager. Before the form is refreshed, the command is
						// queued as a late command under the task's MGData id instead of being
						// sent.
						case PROP_WIDTH: 
							
							formPropVal = getFormPropVal(form, PROP_HEIGHT, null);
							
							if (formPropVal == null)
							{
								formPropVal = guiManager.getFormSize(PROP_HEIGHT);
							}
							
							values = new Object[]{3, Int32.Parse(value_Renamed), Int32.Parse(formPropVal)};
							if (form.formRefreshed())
							{
								cmdsBuf.addCSCommand(CMD_SET_DIV_POS, values);
							}
							else
							{
								tempGuiCmds = new GUICommands(guiManager);
								tempGuiCmds.addCsCommand(CMD_SET_DIV_POS, values);
								clientManager.addLateCmd(task.getMGData().getId(), tempGuiCmds);
							}
							break;
						
						
						case PROP_HEIGHT: 
							
							formPropVal = getFormPropVal(form, PROP_WIDTH, null);
							
							if (formPropVal == null)
							{
								formPropVal = guiManager.getFormSize(PROP_WIDTH);
							}
							
							values = new Object[]{3, Int32.Parse(formPropVal), Int32.Parse(value_Renamed)};
							if (form.formRefreshed())
							{
								cmdsBuf.addCSCommand(CMD_SET_DIV_POS, values);
							}
							else
							{
								tempGuiCmds = new GUICommands(guiManager);
								tempGuiCmds.addCsCommand(CMD_SET_DIV_POS, values);
								clientManager.addLateCmd(task.getMGData().getId(), tempGuiCmds);
							}
							break;
						
						case PROP_STATUS: 
							cmdsBuf.addCSCommand(CMD_SET_STATUS, new Object[]{value_Renamed});
							break;
						
						// Only the background color of the color-table entry is applied to a form.
						case PROP_COLOR: 
							changeFormColor(cmdsBuf, form);
							break;
						
						case PROP_CSS_CLASS: 
							cmdsBuf.addCSCommand(CMD_SET_FORM_CLASS, new Object[]{value_Renamed});
							break;
						
						default: 
							clientManager.writeErrorToLog("property not handled in Property.refreshDisplay() form property: " + (id));
							return ;
						
					}
					
					break;
				
				// Task properties outside the skip list have no rendering and only log.
				case PARENT_TYPE_TASK: 
					clientManager.writeErrorToLog("property not handled in Property.refreshDisplay() task property: " + (id));
					return ;
				
				default: 
					clientManager.writeErrorToLog("property not handled in Property.refreshDisplay(), id=" + id);
					return ;
				
			}
			// Both branches that reach this point have assigned task, which selects the GUI
			// command chain.
			addCommands(cmdsBuf, task);
		} // refresh()
		
		// To refresh display CSS on a control
		protected internal virtual void  refreshDisplayCSS(int line)
		{
			Control control = (Control) parentObj;
			Form form = control.getForm();
			char controlType = control.getType();
			StyleExtraInfo styleExtraInfo = (StyleExtraInfo) extraInfo;
			GUICmdsCollection cmdsBuf = new GUICmdsCollection(guiManager);
			Object[] values = null;
			
			if (prevValues == null)
				initPrevValues();
			if (line == form.getCurrRow() || form.getCurrRow() == Int32.MinValue)
			{
				computeValue();
				prevValues[line] = value_Renamed;
			}

			switch (id)
			{
				
				case PROP_CSS_STYLE: 
				case PROP_CSS_STYLE_2: 
				case PROP_CSS_STYLE_3: 
					values = new Object[3];
					values[0] = Int32.Parse(control.getHtmlId(line));
					values[2] = false;
					// Menu controls get true as the third argument; 'S' controls also get a
					// direction attribute from a "direction" style, when one exists.
					if (controlType == 'M')
						values[2] = true;
					else if (controlType == 'S' && styleExtraInfo != null)
						styleExtraInfo.addDirectionStyleCmd(control, cmdsBuf);
					
					if (line == form.getCurrRow() || form.getCurrRow() == Int32.MinValue)
						values[1] = value_Renamed;
					else
						values[1] = prevValues[line];
					cmdsBuf.addCSCommand(CMD_SET_STYLE, values);
					break;
				
				case PROP_CSS_CLASS: 
				case PROP_CSS_CLASS_2: 
				case PROP_CSS_CLASS_3: 
					// A class command prefers the cached value for the line and falls back to the
					// current value.
					values = new Object[]{Int32.Parse(control.getHtmlId(line)), (prevValues[line] != null?prevValues[line]:value_Renamed)};
					cmdsBuf.addCSCommand(CMD_SET_CLASS, values);
					break;

			}
			
			addCommands(cmdsBuf, control.getTask());

			if (connectedProps != null)
			{
				Property connProp;
				int j;
				
				for (j = 0; j < connectedProps.Count; j++)
				{
					connProp = (Property) connectedProps[j];
					if (connProp != null)
						connProp.refreshDisplay(true, line);
				}
			}
		} // refreshDisplayCSS()
		
		// Build style string (array of styles in string) for CSS properties
		private String buildStylesString()
		{
			// These type and size arguments are passed unchanged to every getArgVal call below.
			char expType = ' ';
			int expSize = 1000;
			
			int i, size = 0;
			String buf;
			int STYLE_CONST_LENGTH = 20;
			// number of chars that are large enough for any GUI number
			bool isStringAppended = false;
			StyleExtraInfo styleExtraInfo = (StyleExtraInfo) extraInfo;
			StringBuilder stylesString;
			
			if (styleExtraInfo == null)
				stylesString = new StringBuilder(externalStyle.Length);
			else
			{
				size = styleExtraInfo.getSize();
				stylesString = new StringBuilder(externalStyle.Length + size * STYLE_CONST_LENGTH);
			}

			// when there is already external style - add it here
			if (externalStyle.Length > 0)
			{
				stylesString.Append(externalStyle);
				isStringAppended = true;
			}

			if (styleExtraInfo != null)
			{
				// add the internal style attribute tuples
				for (i = 0; i < size; i++)
				{
					if (isStringAppended)
						stylesString.Append("; ");
					else
						isStringAppended = true;
					
					stylesString.Append(styleExtraInfo.getStyle(i));
					stylesString.Append(": ");
					
					buf = styleExtraInfo.getArgVal(i, expType, expSize);
					// Only a 20-character value starting with "FF" is tried as a NUM_TYPE; if
					// parsing throws, the raw text is kept.
					if (buf != null && buf.Length == STYLE_CONST_LENGTH && buf.StartsWith("FF"))
					{
						// check if the string value is numeric. If it is - then don't produce trailing spaces
						try
						{
                            var numType = new NUM_TYPE(buf, clientManager);
							buf = "" + numType.to_double();
						}
						catch (System.SystemException)
						{
						}
					}
					
					stylesString.Append(buf);
				}
			}
			return stylesString.ToString();
		}
		
		/// <summary>
		/// Empty or null batches are skipped. afterGUICommands runs in finally, so the chain index
		/// is released even if adding commands throws; it receives -1 if beforeGUICommands itself
		/// failed.
		/// </summary>
		private void  addCommands(GUICmdsCollection cmds, Task task)
		{
			int chainIdx = - 1;
			
			if (cmds != null && cmds.getSize() > 0)
			{
				try
				{
					chainIdx = guiManager.beforeGUICommands(task);
					guiManager.addCommands(cmds, guiManager.getCurrWnd());
				}
				finally
				{
					guiManager.afterGUICommands(chainIdx);
				}
			}
		}

		/// <summary>
		/// A missing property or an empty value both give defaultVal. getValue recomputes the other
		/// property's expression as a side effect.
		/// </summary>
		private String getFormPropVal(Form form, int propId, String defaultVal)
		{
			String val = null;
			Property prop = form.getProp(propId);
			if (prop != null)
			{
				val = prop.getValue();
			}
			if (val == null || val.Length == 0)
			{
				val = defaultVal;
			}
			return val;
		}
		
		/// <summary>
		/// The value is a color number; foreground and background both come from the task's MGData
		/// color table.
		/// </summary>
		private void  changeCtrlColor(GUICmdsCollection buf, Control ctrl)
		{
			int colorNum = Int32.Parse(value_Renamed);
			ColorTable colorTblObj = ctrl.getTask().getMGData().getColorTable();
			Object[] paramValues = new Object[3];
			paramValues[0] = Int32.Parse(ctrl.getHtmlId());
			paramValues[1] = colorTblObj.getFG(colorNum);
			paramValues[2] = colorTblObj.getBG(colorNum);
			
			buf.addCSCommand(CMD_SET_COLOR, paramValues);
		}
		
		private void  changeFormColor(GUICmdsCollection cmdsBuf, Form form)
		{
			int colorNum = Int32.Parse(value_Renamed);
			ColorTable colorTblObj = form.getTask().getMGData().getColorTable();
			String str = colorTblObj.getBG(colorNum);
			cmdsBuf.addCSCommand(CMD_SET_BG_COLOR, new Object[]{str});
		}
		
		
		/// <summary>
		/// Picks one of two strings based on the boolean reading of the current value.
		/// </summary>
		private String getLogicalCTRLattribute(String trueAtt, String falseAtt)
		{
			
			if (DisplayConvertor.toBoolean(value_Renamed))
				return trueAtt;
			return falseAtt;
		}

		
		/// <summary>
		/// Left and top also set "absolute" positioning, while width and height leave it empty. For
		/// example, top with value "30" gives [htmlId, "absolute", "pixelTop", 30]. Any other id
		/// throws.
		/// </summary>
		private void  setPositionAttribute(GUICmdsCollection cmdsBuf, Control ctrl, int line)
		{
			String attValue = null;
			guiManager.getFullName(ctrl.getName(line));
			Object[] gui_params = new Object[4];
			gui_params[0] = Int32.Parse(ctrl.getHtmlId(line));
			gui_params[1] = "";
			
			if (id == PROP_LEFT || id == PROP_TOP)
			{
				gui_params[1] = "absolute";
			}
			
			switch (id)
			{
				
				case PROP_LEFT: 
					attValue = "pixelLeft";
					break;
				
				case PROP_TOP: 
					attValue = "pixelTop";
					break;
				
				case PROP_WIDTH: 
					attValue = "pixelWidth";
					break;
				
				case PROP_HEIGHT: 
					attValue = "pixelHeight";
					break;
				
				default:
					throw new System.ApplicationException("in Property.setPositionAttribute(): Invalid prop id: " + id);
				
			}
			
			gui_params[2] = attValue;
			gui_params[3] = Int32.Parse(value_Renamed);
			cmdsBuf.addCSCommand(CMD_SET_POSITION, gui_params);
		}
		
		/// <summary>
		/// With an expression, the value is evaluated with this property's type and length limit,
		/// then passed through setValue, so 'N' results are converted for display. The mask gets
		/// the larger limit and a right trim. Without an expression, only CSS style ids are
		/// rebuilt; all others keep their stored value.
		/// </summary>
		private void  computeValue()
		{
			String str;
			int maxStrLen;
			
			maxStrLen = MAX_STRING_SIZE;
			if (exp != null)
			{
				if (id == PROP_MASK)
				{
					maxStrLen = MAX_BLOB_SIZE;
					str = XMLparser.rtrim(exp.evaluate(dataType, maxStrLen, true, '0'));
				}
				else
				{
					str = exp.evaluate(dataType, maxStrLen, true, '0');
				}
				setValue(str);
			}
			else
			{
				switch (id)
				{
					
					case PROP_CSS_STYLE: 
					case PROP_CSS_STYLE_2: 
					case PROP_CSS_STYLE_3: 
						str = buildStylesString();
						setValue(str);
						break;
				}
			}
		}

		
		/// <summary>
		/// Every call re-evaluates the expression or style list, so the result can change between
		/// calls.
		/// </summary>
		protected internal virtual String getValue()
		{
			computeValue();
			return value_Renamed;
		}
		
		/// <summary>
		/// Non-boolean properties log and return false instead of converting.
		/// </summary>
		protected internal virtual bool getValueBoolean()
		{
			if (dataType == 'B')
			{
				getValue(); // ensure property is computed
				return DisplayConvertor.toBoolean(value_Renamed);
			}
			
			clientManager.writeErrorToLog("Property.getValueBoolean() was called for non boolean type property: " + id);
			return false;
		}
		
		/// <summary>
		/// Returns null for a missing cache or an out-of-range line instead of throwing.
		/// </summary>
		protected internal virtual String getPrevValue(int line)
		{
			if (prevValues != null && line >= 0 && line < prevValues.Length)
			{
				return prevValues[line];
			}
			return null;
		}
		
		/// <summary>
		/// Returns the class name kept from the extra attribute, only for the container table id.
		/// </summary>
		protected internal String getContainerTable()
		{
			if (id == PROP_CONTAINER_TABLE && extraInfo != null)
				return ((String) extraInfo);
			return null;
		}
		
		protected internal virtual bool isExpression()
		{
			return (exp != null);
		}
		
		protected internal virtual int getHashKey()
		{
			return hashKey;
		}
		
		private bool isStyleCssProp()
		{
			return id == PROP_CSS_STYLE || id == PROP_CSS_STYLE_2 || id == PROP_CSS_STYLE_3;
		}
		
		private bool isClassCssProp()
		{
			return id == PROP_CSS_CLASS || id == PROP_CSS_CLASS_2 || id == PROP_CSS_CLASS_3;
		}

		protected internal virtual bool isStyleOrClassCssProp()
		{
			return (isStyleCssProp() || isClassCssProp());
		}
		
		/// <summary>
		/// Keeps the same list object, so later changes by the caller are seen in
		/// refreshDisplayCSS.
		/// </summary>
		protected internal virtual void  setConnectedVector(ArrayList connectedProps_)
		{
			connectedProps = connectedProps_;
		}
		
		// sets the external style that precedes the computed styles
		protected internal virtual void  setExternalStyle(String style)
		{
			externalStyle = style;
		}
		
		/// <summary>
		/// Holds the parts of a comma-separated extra string: frame, application, program, then
		/// arguments. Each part is a letter, one more character, and content; a letter 'S' means
		/// literal text, any other letter means an expression id. For example, "Sxmain,Sxapp,Nx7,a"
		/// gives frame "main", application "app", program expression 7, and arguments "a".
		/// </summary>
		private class HyperExtraInfo
		{
			private void  InitBlock(Property enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private Property enclosingInstance;
			public Property Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private ArgumentsList args;
			private String frame;
			private Expression frmExp;
			private String appname;
			private Expression appExp;
			private String prgname;
			private Expression prgExp;
			
			public HyperExtraInfo(Property enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			public void  fillHyperExtraInfo(String str, Task task)
			{
				int comma = str.IndexOf(',');
				int oldComma = 0;
				
				// A missing first comma skips the frame, and the search below then finds no comma
				// and returns; a comma at index 0 leaves the frame empty.
				if (comma > 0)
				{
					if (str[0] == 'S')
					{
						frame = str.Substring(2, comma - 2);
					}
					else
					{
						frmExp = task.getExpById(Int32.Parse(str.Substring(2, comma - 2)));
					}
				}
				
				oldComma = comma;
				comma = str.IndexOf(',', oldComma + 1);
				// A string with fewer fields stops here, leaving the remaining parts and the
				// arguments unset.
				if (comma < 0)
				{
					return ;
				}
				
				// Adjacent commas mean an empty field, which leaves both the name and its
				// expression null.
				if (comma > (oldComma + 1))
				{
					if (str[oldComma + 1] == 'S')
					{
						appname = str.Substring(oldComma + 3, (comma) - (oldComma + 3));
						appname = enclosingInstance.xmlParser.ChangeSpecial(appname);
					}
					else
					{
						appExp = task.getExpById(Int32.Parse(str.Substring(oldComma + 3, (comma) - (oldComma + 3))));
					}
				}
				
				
				oldComma = comma;
				comma = str.IndexOf(',', oldComma + 1);
				if (comma < 0)
				{
					return ;
				}
				
				if (comma > (oldComma + 1))
				{
					if (str[oldComma + 1] == 'S')
					{
						prgname = str.Substring(oldComma + 3, (comma) - (oldComma + 3));
						prgname = enclosingInstance.xmlParser.ChangeSpecial(prgname);
					}
					else
					{
						prgExp = task.getExpById(Int32.Parse(str.Substring(oldComma + 3, (comma) - (oldComma + 3))));
					}
				}
				
				// Arguments are parsed only when characters remain after the third comma.
				if (comma < (str.Length - 1))
				{
					str = str.Substring(comma + 1);
					fillArgs(str, task);
				}
			}

			/// <summary>
			/// Each call replaces the argument list built by any earlier call.
			/// </summary>
			public void  fillArgs(String str, Task task)
			{
				args = new ArgumentsList(Enclosing_Instance.clientManager);
				args.fillList(str, task);
			}			

			/// <summary>
			/// The argument list must already exist; id is the argument's position, matching the
			/// style index in StyleExtraInfo.
			/// </summary>
			public String getArgVal(int id, char expType, int expSize)
			{
				return args.getArgValue(id, expType, expSize);
			}
			
			/// <summary>
			/// Uses only the first two pieces of str split at "$". With pieces p0 and p1 the result
			/// is p0 + application + p1 + program. Zero or one piece returns str unchanged.
			/// </summary>
			public virtual String buildUrl(String str)
			{
				String[] arr = XMLparser.tokenize(str, "$");
				StringBuilder sb = null;
				int arrLen = arr.Length;
				bool noFirst = (arrLen == 1 || arrLen == 0);
				
				if (noFirst)
				{
					return str;
				}
				
				sb = new StringBuilder(arr[0]);
				if (appname != null)
				{
					sb.Append(appname);
				}
				else
				{
					// With no literal application name, the application expression must be set, or
					// this call throws.
					sb.Append(appExp.evaluate('A', MAX_STRING_SIZE, true, '0'));
				}
				
				sb.Append(arr[1]);
				
				if (prgname != null)
				{
					sb.Append(prgname);
				}
				else
				{
					sb.Append(prgExp.evaluate('A', MAX_STRING_SIZE, true, '0'));
				}
				return sb.ToString();
			}
			
			/// <summary>
			/// An expression frame takes priority over a literal frame; with neither set, the
			/// result is null and the hyperlink branch uses "_blank".
			/// </summary>
			public virtual String getFrame()
			{
				if (frmExp != null)
				{
					return frmExp.evaluate('A', MAX_STRING_SIZE, true, '0');
				}
				
				return frame;
			}
			
			public ArgumentsList Args
			{
				get
				{
					return args;
				}
				
			}
			
			/// <summary>
			/// True when any application or program part was parsed; the hyperlink branch passes it
			/// to Args.toURL.
			/// </summary>
			public bool isMagicURL()
			{
				return (appname != null) || (appExp != null) || (prgname != null) || (prgExp != null);
			}
		}
		
		/// <summary>
		/// Reuses the argument list of the base class: argument i is the value for style name i.
		/// </summary>
		private class StyleExtraInfo:HyperExtraInfo
		{
			private String[] styles;
			
			public StyleExtraInfo(Property enclosingInstance):base(enclosingInstance)
			{
			}

			/// <summary>
			/// The value attribute gives the style names, split at "$".
			/// </summary>
			public void  setStyles(String str)
			{
				styles = XMLparser.tokenize(str, "$");
			}
			
			/// <summary>
			/// Requires setStyles to have run; buildStylesString calls this whenever a
			/// StyleExtraInfo exists.
			/// </summary>
			public int getSize()
			{
				return styles.Length;
			}
			
			public String getStyle(int idx)
			{
				if (styles != null && idx >= 0 && idx < styles.Length)
				{
					return styles[idx];
				}
				
				return null;
			}
			
			/// <summary>
			/// The first style named "direction", in any case, sends its argument as the "dir"
			/// attribute; no such style or no styles means no command.
			/// </summary>
			public void  addDirectionStyleCmd(Control ctrl, GUICmdsCollection cmdsBuf)
			{
				Object[] values = new Object[]{Int32.Parse(ctrl.getHtmlId()), "dir", null};
				int i;
				int expSize = 1000;
				int len;
				char expType = ' ';

				if (styles == null)
					return ;
				len = styles.Length;
				
				for (i = 0; i < len; i++)
				{
					if (styles[i].ToLower().Equals("direction"))
					{
						values[2] = getArgVal(i, expType, expSize);
						cmdsBuf.addCSCommand(CMD_SET_ATTRIBUTE, values);
						return ;
					}
				}
			}
		}
	} // class Property
} // namespace browserClient
