namespace browserClient
{
	
	using System;
	using mshtml;

	
	internal class EventProcessor
	{
		private System.String lastMouseOverName = "";


		private GUIManager guiManager = null;

		private ClientManager clientManager = null;

		private int currFocussedWnd = - 1;
		private bool preventFocusExec = false;
		
		private System.Collections.ArrayList pendingUnloadEvents;

		public EventProcessor(ClientManager clientManager, GUIManager guiManager)
		{
			this.clientManager = clientManager;
			this.guiManager = guiManager;
			pendingUnloadEvents = new System.Collections.ArrayList();
			
		}


		private System.String getElementNumber(mshtml.IHTMLElement element)
		{
			System.String num = null;

			System.Object obj = element.getAttribute("number", 0);
			if (obj == null || obj.Equals(System.DBNull.Value))
			{
				num = null;
			}
			else if (obj is System.String)
			{
				num = (System.String) obj;
			}
			else
			{
				num = "" + ((System.Int32) obj);
			}

			return num;
		}

		//********************************************************************
		//
		//      checks inidicated window status
		//
		//********************************************************************/
		private void  checkUnLoad(int numberWnd)
		{
			mshtml.IHTMLWindow2 win = null;

			if (numberWnd != 0 && getIsFrameSet(numberWnd) && guiManager.getWindowsArrayElement(numberWnd).frameIsInMainWin())
			{
				// frameset in main_program - don't call MG_OnUnload or aboirt
				return ;
			}
			int save_numberWnd = numberWnd;

			// if this is the main window than when it is unloaded we need to close all the opened windows
			if (numberWnd == 0)
			{
				mshtml.IHTMLWindow2 errorWnd = guiManager.getErrorWnd();
				if (!(errorWnd == null || errorWnd.closed))
				{
					errorWnd.close();
				}
				for (int i = 1; i < clientManager.getWindowsArraySize(); i++)
				{
					try
					{
						win = clientManager.getWindowsArrayElement(i);
						if (win != null && !win.closed)
						{
							setIsAborting(i, true);
							closeDOMReferences(i);
							// only a window that is not a frame and has an opener is closed here
							if (!guiManager.getWindowsArrayElement(i).winIsFrame(win) && !(win.opener == null))
							{
								win.close();
							}
						}
					}
					catch (System.Exception e)
					{ //just do nothing - keep the next line in, maybe another window is still open.
					}
				}
			}

			// only if -the user didn't cancel it
			if (getDoNullify(numberWnd))
			{
				bool condNullifyProcessed = callProcessEvent(ConstInterface.UNLOAD, null, "" , null, null, "" + numberWnd , ConstInterface.MODIFIER_NONE, null, numberWnd) ;
				if (save_numberWnd > 0)
				{
					if (condNullifyProcessed)
					{
						clientManager.setWindowsArrayElement(save_numberWnd, null);
					}
				}
			}
		}


		//********************************************************************
		//
		//      handles esc on a blank field
		//      sets the esc to the end key.  this key will be handled correctly
		//      by the MG code
		//
		//********************************************************************/
		private void  check4Esc(mshtml.IHTMLEventObj evt)
		{
			if (evt.type.Equals(ConstInterface.KEYDOWN))
			{
				System.String type = evt.srcElement.getAttribute("type", 0) as System.String;
				if (type == null)
				{
					type = evt.srcElement.tagName;
				}
				type = type.ToUpper();
				if (evt.keyCode == ConstInterface.KEY_ESC)
				{
					if (type.Equals("") || type.Equals(ConstInterface.CTRL_HTMLTYPE_TEXT) || type.Equals(ConstInterface.CTRL_HTMLTYPE_TEXTAREA) || type.Equals(ConstInterface.CTRL_HTMLTYPE_PASSWORD) || type.Equals(ConstInterface.CTRL_HTMLTYPE_DIV) || type.Equals(ConstInterface.CTRL_HTMLTYPE_ANCHOR))
					{
						evt.keyCode = ConstInterface.KEY_END;
					}
				}
			}
		}
		
		/// <summary>
		/// This method will special MG event processing for mousover and focus events. 
		/// It sets the tooltip and procceses the VCR and the EDIT functionality.
		/// </summary>
		private void  MGEventProcessingSpecial(int winNum)
		{
			mshtml.IHTMLWindow2 win = null;
			DOMWndData windata = guiManager.getWindowsArrayElement(winNum);
			if (windata != null)
			{
				win = windata.getWinRef();
			}
			if (win != null)
			{
				mshtml.IHTMLEventObj eventObj = win.@event;
				mshtml.IHTMLElement eventSrc = eventObj.srcElement;
				System.String type = eventObj.type;

				System.String name = eventSrc.getAttribute("name", 0) as System.String;

				//set up row or column in order to take care of the VCR and the EDIT
				int num = 1;

				if (name.Equals(ConstInterface.MG_VCR))
				{
					num = 6;
				}
				else if (name.Equals(ConstInterface.MG_EDIT))
				{
					num = 3;
				}

				//use the width of the html object and the x/y axis to get the correct number of the button
				num = (int) ((eventObj.offsetX / (double) ((mshtml.IHTMLElement2) eventSrc).clientWidth) * num + 1);

				if (type.Equals(ConstInterface.CLICK))
				{
					System.String tsk = eventSrc.getAttribute("tsk", 0) as System.String;
					
					// send the name and number of the button to the ClientManager.  This will be processed
					// in the method handleMagicButt()
					callProcessEvent(type, name, "" + num , "", tsk, "" + winNum , ConstInterface.MODIFIER_NONE, null, winNum);

				}
				else if (type.Equals(ConstInterface.MOUSEOVER) || type.Equals(ConstInterface.MOUSEMOVE))
				{
					if (name.Equals(ConstInterface.MG_VCR))
					{
						setVCRTooltip(eventSrc, num);
					}
					else if (name.Equals(ConstInterface.MG_EDIT))
					{
						setEDITTooltip(eventSrc, num);
					}
					else if (name.Equals(ConstInterface.MG_CANCEL))
					{
						setCANCEL_EXITTooltip(eventSrc);
					}
					else if (name.Equals(ConstInterface.MG_EXIT))
					{
						setCANCEL_EXITTooltip(eventSrc);
					}
					else if (name.Equals(ConstInterface.MG_QUIT))
					{
						setCANCEL_EXITTooltip(eventSrc);
					}
				}
			}
		}

		/// <summary>
		/// HELPER METHOD TO SET THE TOOLTIP FOR THE VCR CONTROL
		/// </summary>
		/// <param name="source">the vcr</param>
		/// <param name="num">the value of the button over which the mouse is hovering</param>
		private void  setVCRTooltip(mshtml.IHTMLElement source, int num)
		{
			switch (num)
			{
				
				case 1: 
					source.title = "Begin Table";
					break;
				
				case 2: 
					source.title = "Previous Screen";
					break;
				
				case 3: 
					source.title = "Previous Row";
					break;
				
				case 4: 
					source.title = "Next Row";
					break;
				
				case 5: 
					source.title = "Next Screen";
					break;
				
				case 6: 
					source.title = "End Table";
					break;
				
				default: 
					break;
				
			}
		}

		/// <summary>
		/// HELPER METHOD TO SET THE TOOLTIP FOR THE EDIT CONTROL
		/// </summary>
		/// <param name="source">the edit control</param>
		/// <param name="num">the value of the button over which the mouse is hovering</param>
		private void  setEDITTooltip(mshtml.IHTMLElement source, int num)
		{
			switch (num)
			{
				
				case 1: 
					source.title = "Create Line";
					break;
				
				case 2: 
					source.title = "Delete Line";
					break;
				
				case 3: 
					source.title = "Cancel";
					break;
				
				default: 
					break;
				
			}
		}

		/// <summary>
		/// HELPER METHOD TO SE THE TOOLTIP FOR THE CANCEL AND EXIT METHODS.  THEY ARE 
		/// MUTUALLY EXCLUSIVE AND SHOULD NEVER BOTH BE ON THE SCREEN AT THE SAME TIME
		/// </summary>
		/// <param name="source">the Cancel or Exit button</param>
		private void  setCANCEL_EXITTooltip(mshtml.IHTMLElement source)
		{
			System.String name = source.getAttribute("name", 0) as System.String;
			if (name.Equals(ConstInterface.MG_CANCEL))
			{
				source.title = "Cancel";
			}
			else if (name.Equals(ConstInterface.MG_EXIT))
			{
				source.title = "Exit";
			}
			else if (name.Equals(ConstInterface.MG_QUIT))
			{
				source.title = "Quit";
			}
		}
		
		
		//********************************************************************
		//
		//      the event processor...
		//
		//********************************************************************/
		protected internal bool  MGEventProcessing(mshtml.IHTMLEventObj evt)
		{
			int winNum = - 1;
			int savWinNum = - 1;
			System.String type = null;
			mshtml.IHTMLElement srcElem = null;
			mshtml.IHTMLWindow2 owner = null;
			
			try
			{
				if (evt == null)
				{
					clientManager.logit("in ClientManager.MGEventProcessing event is null");
					return true;
				}

				type = evt.type;
				srcElem = evt.srcElement;

				if (srcElem == null)
				{
					owner = ((mshtml.IHTMLEventObj2) evt).getAttribute("mySrc", 0) as mshtml.IHTMLWindow2;
				}
				else if (type.Equals(ConstInterface.FOCUS) && srcElem.tagName.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_IFRAME))
				{
					owner = clientManager.getWindowsArrayElement(currFocussedWnd);
				}
				else
				{
					owner = ((mshtml.IHTMLDocument2) srcElem.document).parentWindow;
				}
				
				clientManager.setEventWindow(owner);

				try
				{
					winNum = (int) owner.GetType().InvokeMember("numberWnd", System.Reflection.BindingFlags.GetProperty, null, owner, new System.Object[]{});
				}
				catch (System.Exception e)
				{
					winNum = - 1;
				}

				guiManager.unverifyWindows();
				
				//reset any magic events
				if (type.Equals(ConstInterface.KEYDOWN))
				{
					guiManager.setMagicEvent(false);
				}

				if (type.Equals(ConstInterface.LOAD) && isImg(srcElem))
				{
					if (winNum != - 1)
					{
						System.String imgName = srcElem.getAttribute("name", 0) as System.String;
						System.String imgNumber = getElementNumber(srcElem);
						System.String imgTsk = srcElem.getAttribute("tsk", 0) as System.String;
						System.String imgValue = srcElem.getAttribute("value", 0) as System.String;
						callProcessEvent(type, imgName, imgValue, imgNumber, imgTsk, "" + winNum, ConstInterface.MODIFIER_NONE, null, winNum);
					}
					return true;
				}

				if (type.Equals(ConstInterface.LOAD))
				{					
					mshtml.IHTMLDocument3 doc = (mshtml.IHTMLDocument3) owner.document;

					//for each event attach it to the document.
					doc.attachEvent("onclick", clientManager);
					doc.attachEvent("ondblclick", clientManager);
					doc.attachEvent("onmouseover", clientManager);
					doc.attachEvent("onmouseout", clientManager);
					doc.attachEvent("onmousedown", clientManager);
					doc.attachEvent("onmouseup", clientManager);
					doc.attachEvent("onmousemove", clientManager);
					doc.attachEvent("onhelp", clientManager);
					doc.attachEvent("onmousewheel", clientManager);
					
					//Attach the onsubmit event to all of the forms.
					mshtml.IHTMLElementCollection docForms = owner.document.forms;
					if (docForms != null && docForms.length > 0)
					{
						if (docForms.item(0, 0) != null)
						{
							owner.execScript("document.forms[0].onsubmit = new Function(\"return false; \");", "Jscript");
						}
					}
					
					//MGBCAssembly is attached to a staus.  We can use this 
					//to put the status lines and value renaming on textbox controls.
					System.Object obj = owner.document.all.item("MGBC_ASSEMBLY", 0);
					if (obj != null && !obj.Equals(System.DBNull.Value))
					{
						owner.status = " ";
						execInitNumbering(0, true, false, 0);

						//send load event to our event processor
						System.String loadNumber = null;

						System.Object numberProp = owner.GetType().InvokeMember("number", System.Reflection.BindingFlags.GetProperty, null, owner, new System.Object[]{});

						if (numberProp == null || numberProp.Equals(System.DBNull.Value))
						{
							loadNumber = null;
						}
						else if (numberProp is System.String)
						{
							loadNumber = (System.String) numberProp;
						}
						else
						{
							loadNumber = "" + ((System.Int32) numberProp);
						}


						winNum = (int) owner.GetType().InvokeMember("numberWnd", System.Reflection.BindingFlags.GetProperty, null, owner, new System.Object[]{});

						callProcessEvent(type, null, "", null, null, loadNumber, ConstInterface.MODIFIER_NONE, null, winNum);
					}
					
					return true;
				}
				
				if (type.Equals(ConstInterface.UNLOAD))
				{
					if (clientManager.getIEMajorVersion() < 7)
					{
						DOMWndData wd = guiManager.getWindowsArrayElement(winNum);
						if (wd.getIsFrame())
						{
							// frameset in main_program - don't call MG_OnUnload or aboirt
							return false;
						}
					}
					checkUnLoad(winNum);
					return true;
				}

				if (guiManager.getWindowsArrayElement(winNum).getIsAborting())
				{
					return false;
				}

				// allowing only one unload per window - if the first event
				// after an unload is a load of a child, then treat load

				if (!getIsLoaded(winNum) || isWndClosed(winNum))
				{
					return true;
				}

				//The main window does not receiev a focus event
				//If the event is not from the window without the focus then use the main to prevent
				// focus exchanges
				if (winNum != currFocussedWnd)
				{
					// if this is the main window and it received a focus event, 
					// make sure that it's not from a modal child window OR that it is not 
					// an event from the top windwo and the parent is not modal
					// these two can cause an accidental focus switch
					if (type.Equals(ConstInterface.MOUSEOVER) || type.Equals(ConstInterface.MOUSEOUT) || type.Equals(ConstInterface.SELECTSTART) || type.Equals(ConstInterface.SELECT) || type.Equals(ConstInterface.MOUSEMOVE) || type.Equals(ConstInterface.MOVE))
					{
						mshtml.IHTMLWindow2 currWinRef = clientManager.getWindowsArrayElement(currFocussedWnd);
						try
						{
							//try to access the top.  It will throw an exception if not.  If the top cannot be 
							//obtained then the win was close (e.g. "cancel") and focus should stay where it is on the mouseover
							if (currWinRef != null && owner.top.Equals(currWinRef.top))
							{
								savWinNum = currFocussedWnd;
							}
							else
							{
								evt.cancelBubble = true;
								return true;
							}
						}
						catch (System.Exception e)
						{
							evt.cancelBubble = true;
							return true;
						}
					}
					else
					{
						//execute obtain focus
						obtainFocus(winNum, false);
						if (winNum == currFocussedWnd)
						{
							return MGEventProcessing(evt);
						}
						
						//for a select control we need to click it to expand it twice to get rid of it and leave it on the current
						//value.  This is due to the code we insert onto it to focus and then sometimes the second click goes away
						//and has no effect until a value is actually selected
						
						//** set the old value on the select so that when the window actually gets focus, the select will be
						//set to the old value in case the value was changed when it was clicked on when the window had no focus
						//** collapse the select
						if (type.Equals(ConstInterface.CLICK) || type.Equals(ConstInterface.CHANGE))
						{
							if (isSelectCtrl(srcElem))
							{
								// this is a select control so we need to set its old value
								// because the window did not have focus when this was clicked
								// we do it here because for some reason doing it in the window code
								// causes the values to go crazy.  IE doesn't seem to want to set
								// the value in the window in which it was clicked on.
								System.String oldValue = srcElem.getAttribute("oldValue", 0) as System.String;
								((mshtml.IHTMLSelectElement) srcElem).value = oldValue;
							}
						}
						if (type.Equals(ConstInterface.CLICK) || type.Equals(ConstInterface.MOUSEUP) || type.Equals(ConstInterface.MOUSEDOWN))
						{
							if (isSelectCtrl(srcElem))
							{
								// turn off the drop-down
								// need to toggle it twice because once it's clicked
								// it shows another 'click' event is fired
								mshtml.IHTMLSelectElement elemSl = (mshtml.IHTMLSelectElement) srcElem;
								bool disabled = elemSl.disabled;
								elemSl.disabled = !disabled;
								elemSl.disabled = disabled;
							}
						}

						return false;
					}
				}
				
				if (type.Equals(ConstInterface.SELECTSTART) || type.Equals(ConstInterface.SELECT))
				{
					return true;
				}
				
				//now process the event on the window receiving focus
				
				System.String name, value, htmlType;
				char altCtrlShift = ConstInterface.MODIFIER_NONE;
				int keyVal = - 1;

				if (srcElem == null)
				{
					return false;
				}

				name = srcElem.getAttribute("name", 0) as System.String;
				value = srcElem.getAttribute("value", 0) as System.String;
				htmlType = srcElem.getAttribute("type", 0) as System.String;
				if (htmlType != null)
				{
					htmlType = htmlType.ToUpper();
				}
				
				//for some reason if the element is a div control in IE7 name will be null so set it to the id
				//and value to innerText
				if (name == null)
				{
					name = srcElem.id;
				}
				
				if (value == null)
				{
					value = srcElem.innerText;
				}

				System.String number = getElementNumber(srcElem);
				
				//cancelProcessing is used for sibling divs in the MGC control
				//  This reduces redundent processing and improves performance
				System.Object cancelProcessing = srcElem.getAttribute("cancelProcessing", 0);


				// if this is a magic special control, don't do standard processing
				if (isMagicSpecial(name))
				{
					if (type.Equals(ConstInterface.MOUSEOVER) || type.Equals(ConstInterface.MOUSEMOVE))
					{
						MGEventProcessingSpecial(winNum);
						return true;
					}
				}


				if ((!(type.Equals(ConstInterface.CLICK) || type.Equals(ConstInterface.MOUSEUP))) && (number == null) || 
				    (( (!(cancelProcessing.Equals(System.DBNull.Value)))) && ((System.Boolean) cancelProcessing) && (type.Equals(ConstInterface.KEYDOWN))))
				{
					// The event is not on a parkable element.  Is there a magic parkable control
					// in the label list that includes this tag?  search document.controls
					mshtml.IHTMLElement ctrl = guiManager.getWindowsArrayElement(0).getMagicParent(srcElem);
					if (ctrl == null)
					{
						// couldn't find the control - just go on..maybe log it
						return true;
					}
					// set the element to the magic parent
					srcElem = ctrl;
					// get the name, value and number of the magic parent
					name = srcElem.getAttribute("name", 0) as System.String;
					number = getElementNumber(srcElem);
					

					htmlType = srcElem.getAttribute("type", 0) as System.String;
					if (htmlType == null)
					{
						htmlType = srcElem.tagName;
					}
					if (htmlType != null)
					{
						htmlType = htmlType.ToUpper();
					}
					if (htmlType != null && (htmlType.Equals(ConstInterface.CTRL_HTMLTYPE_TABLE) || htmlType.Equals(ConstInterface.CTRL_HTMLTYPE_DIV) || htmlType.Equals(ConstInterface.CTRL_HTMLTYPE_IFRAME)))
					{
						// We need to get this for the divs for the MGC control because the child divs don't contain
						// the name
						value = "";
					}
					else
					{
						// For the MAGIC control - get the innerHTML
						value = srcElem.innerHTML;
					}
					if (name == null)
					{
						name = srcElem.id;
					}

					if (value == null)
					{
						value = srcElem.innerText;
					}
				}
				
				

				// get tsk attrib
				System.String tsk = srcElem.getAttribute("tsk", 0) as System.String;

				if (type.Equals(ConstInterface.MOUSEOVER))
				{
					lastMouseOverName = name;
				}
				else if (type.Equals(ConstInterface.MOUSEMOVE))
				{
					if (name == null || name.Equals(lastMouseOverName))
					{
						return true;
					}
				}

				//if the magic special control is next, then process
				if (isMagicSpecial(name))
				{
					if (type.Equals(ConstInterface.CLICK))
					{
						evt.cancelBubble = true;
						MGEventProcessingSpecial(winNum);
					}
					return true;
				}

				if (htmlType != null && htmlType.Equals(ConstInterface.CTRL_HTMLTYPE_CHECKBOX))
				{
					mshtml.IHTMLInputElement chbEle = srcElem as mshtml.IHTMLInputElement;
					if (chbEle.@checked)
					{
						value = "1";
					}
					else
					{
						value = "0";
					}
				}


				if (type.Equals(ConstInterface.KEYDOWN))
				{
					keyVal = evt.keyCode;
					if ((keyVal >= ConstInterface.KEY_SHIFT && keyVal <= 18) || keyVal == ConstInterface.KEY_NUM_LOCK || keyVal == ConstInterface.KEY_SCROLL_LOCK || keyVal == ConstInterface.KEY_PAUSE_LOCK || keyVal == ConstInterface.KEY_5_NUM_PAD_NO_LOCK || keyVal == ConstInterface.KEY_255_RADEON_BUG)
					{
						//IE, Don't process if it is just a shift or it's control, alt or the key pad.
						//Win and shift by themselves so ignore the keys and just on if they are involved 
						// with another key.  i.e. shift-3.
						return true;
					}
					if (evt.altKey) altCtrlShift = ConstInterface.MODIFIER_ALT;
					else if (evt.ctrlKey) altCtrlShift = ConstInterface.MODIFIER_CTRL;
					else if (evt.shiftKey) altCtrlShift = ConstInterface.MODIFIER_SHIFT;
					else altCtrlShift = ConstInterface.MODIFIER_NONE;
				}


				if (type.Equals(ConstInterface.MOUSEUP) || type.Equals(ConstInterface.MOUSEDOWN))
				{
					if (evt.button == ConstInterface.RIGHT_BUTTON_PRESSED)
					{
						System.String buttType = htmlType;
						if (buttType == null || buttType.Equals(ConstInterface.EMPTY_STR))
						{
							buttType = evt.srcElement.tagName;
						}
						if (buttType != null && buttType.ToUpper().Equals(ConstInterface.CTRL_HTMLTYPE_ANCHOR))
						{
							return true;
						}
					}
				}
					
				
				if (type.Equals(ConstInterface.MOUSEUP))
				{
					clientManager.saveClickCoordinates(number, winNum, evt.clientX, evt.clientY, evt.offsetX, evt.offsetY);
				}

				//if the event is a wheel event then set the wheelDelta as the key value

				if (type.Equals(ConstInterface.MOUSEWHEEL))
				{
					keyVal = ((mshtml.IHTMLEventObj4) evt).wheelDelta;
				}

				// send the event to the parent and then evaluate the children
				callProcessEvent(type, name, value, number, tsk, "" + winNum, altCtrlShift, "" + keyVal, winNum);

				// if this is a help event and we have a Magic Help string to display in the status
				// bar then display it
                

                System.String hlpStr = (System.String) guiManager.getVarValue("displayMagicHelp");
                
                if(type.Equals(ConstInterface.KEYDOWN))
                	if(hlpStr != null && !hlpStr.Equals(ConstInterface.EMPTY_STR))
					{
					   if(hlpStr.Equals(ConstInterface.MAGIC_HELP)) callProcessEvent(ConstInterface.HELP, 
					                                                                                                           name, 
					                                                                       	  	                                value, 
                                                                   	  	                                                    number, 
                                                                   	  	                                                    tsk, 
                                                                   	  	                                                    "" + winNum , 
                                                                   	  	                                                    altCtrlShift, 
					                                                                                                        "" + keyVal,
					                                                                                                        winNum);
					   guiManager.setDisplayMagicHelp("\"\"");
				    }
				
				//Click on the first control
				// This is used in the InputDateTime because
				//the interceptors put the code on the spinner
				//it is also used by the input and the textarea
				//controls for the watermark.
				if (getControlToClickBegin())
				{
					setControlToClickBegin();
				}
				else
				{
					int numChildren = getCntrlToClckArrlength();
					int cnt = 0;
					DOMWndData.controlDetails control;
					//remove the click on the others so that form submit get good info.
					while (cnt < numChildren)
					{
						control = getControlDetails(cnt);
						callProcessEvent(ConstInterface.CLICK, control.name, value, control.number, control.tskId, "" + winNum, altCtrlShift, "" + keyVal, winNum);
						cnt++;
					}
					resetControlToClick();
				}

				if (savWinNum != - 1)
				{
					setCurrFocussedWnd(savWinNum);
				}
				
				check4Esc(evt); // preprocess evt keycode

				if (type.Equals(ConstInterface.HELP) && guiManager.getHelpServed())
				{
					guiManager.resetHelpServed();
					return false;
				}

				// a magic event happened on this window.  let only the help and paint
				// event get by.  all other events should be dropped on the catch
				if (guiManager.getMagicEvent() &&
						!type.Equals(ConstInterface.RESIZE) &&
						!type.Equals(ConstInterface.MOVE) &&
						!type.Equals(ConstInterface.MOUSEOUT))
				{
					if (type.Equals(ConstInterface.KEYDOWN))
					{
						evt.keyCode = 0;
					}
					guiManager.setMagicEvent(false);
					return false;
				}

				//using readOnly as default so we we dont propage the keyboard to save overhead
				bool isReadOnly = false;
				System.Object ro = srcElem.getAttribute("readOnly", 0);
				if (ro != null && ro is System.Boolean && ((System.Boolean) ro))
				{
					isReadOnly = true;
				}

				if (isReadOnly && type.Equals(ConstInterface.KEYDOWN))
				{
					if (altCtrlShift == ConstInterface.MODIFIER_CTRL)
					{
						//if the control and the C or control and the insert keys are pressed let it
						//default..we need to do this to allow copy
						if (evt.keyCode == 67 || evt.keyCode == ConstInterface.KEY_INSERT)
						{
							return true;
						}
					}
					return false;
				}

				if (type.Equals(ConstInterface.KEYDOWN) && htmlType != null)
				{
					//tab key pressed on select -> send MG_NEXT_KEY that is really tab
					if (htmlType.Equals(ConstInterface.CTRL_HTMLTYPE_SELECT) || htmlType.Equals(ConstInterface.CTRL_HTMLTYPE_SELECT_ONE))
					{
						if (evt.keyCode == ConstInterface.KEY_TAB)
						{
							return false;
						}
					}
				}

				if (type.Equals(ConstInterface.CLICK))
				{
					System.String tempType = htmlType;
					if (tempType == null || htmlType.Equals(ConstInterface.EMPTY_STR))
					{
						tempType = evt.srcElement.tagName.ToUpper();
					}

					if (tempType.Equals(ConstInterface.CTRL_HTMLTYPE_ANCHOR))
					{
						mshtml.IHTMLAnchorElement anchor = evt.srcElement as mshtml.IHTMLAnchorElement;
						if (anchor.href != null && anchor.href.Length > 0)
						{
							if (htmlType != null && number == null)
							{
								// a HTML anchor was clicked not a MAGIC anchor - let it default
								return false;
							}
							//a magic anchor was clicked -
							return true;
						}
					}
				}

				//handle all other event and proceed with the standard processing
				return true;
			}
			finally
			{
				if (type == null || !type.Equals(ConstInterface.UNLOAD))
				{
					handlePendingUnloadEvents();
				}
				clientManager.setEventWindow(null);
			}
			
		}

		public void  addUnload(JSeventDetails evt)
		{
			lock (pendingUnloadEvents.SyncRoot)
			{
				pendingUnloadEvents.Add(evt);
			}
		}
		
		private JSeventDetails getPendingUnload()
		{
			JSeventDetails pending;
			lock (pendingUnloadEvents.SyncRoot)
			{
				if (pendingUnloadEvents.Count > 0)
				{
					pending = (JSeventDetails) pendingUnloadEvents[0];
					pendingUnloadEvents.RemoveAt(0);
					return pending;
				}
			}
			return null;
		}

		private bool isSelectCtrl(mshtml.IHTMLElement ctrl)
		{
			bool sret = false;
			if (ctrl != null)
			{
				mshtml.IHTMLSelectElement sl = ctrl as mshtml.IHTMLSelectElement;
				if (sl != null && ctrl.tagName.ToUpper().StartsWith("SELECT"))
				{
					sret = true;
				}
			}
			return sret;
		}

		private bool isImg(mshtml.IHTMLElement ctrl)
		{
			return ctrl != null && ctrl.tagName != null && (ctrl.tagName.Equals(ConstInterface.CTRL_HTMLTYPE_IMG) || ctrl.tagName.Equals(ConstInterface.CTRL_HTMLTYPE_IMAGE));
		}

		//********************************************************************
		//
		//      processes a timer event of the given window
		//
		//********************************************************************/
		protected internal void  runTimer(int seconds, bool isIdleTimer, int numberWnd)
		{
			int savCurrWnd = currFocussedWnd;

			DOMWndData wsavCurr = null;
			mshtml.IHTMLWindow2 winSavCur = null;
			
			DOMWndData wd = null;
			bool aborting = false;
	
			// there is no main program :(
			if (savCurrWnd == - 1)
			{
				return ;
			}


			// if the main window is being aborted then don't process any more timer events
			if (guiManager.getWindowsArrayElement(0).getIsAborting()) 
			{
				return ;
			}

			wd = guiManager.getWindowsArrayElement(numberWnd);

			if (seconds != ConstInterface.OPENWIN_TIMER)
			{
				//only process the timer event if we are not inside of an open window
				//stop all timers on the opening window
				if (guiManager.getInOpenWim())
				{
					return ;
				}

				//we need to stop the mouse over from firing after closeWin() is called.  However,
				//blocking the mouseover for the timer can be done but there is no way to guarantee how long the mouseover will be
				//stopped for.  This means that the command server will most likely be blocked for a short time.
				if (guiManager.getAfterCloseWin() != 0.0)
				{
					if (System.DateTime.Now.TimeOfDay.TotalMilliseconds - guiManager.getAfterCloseWin() < 1000)
					{
						return ;
					}
					guiManager.setAfterCloseWin(0);
				}
			}
			else
			{
				if (wd.getInOpenWinTimer())
				{
					return ;
				}
				wd.setInOpenWinTimer(true);
			}

			if (!isIdleTimer)
			{
				//use the numberWnd as the current event window in the timer
				callProcessEvent(ConstInterface.TIMER, "", "" + seconds, "", "", "" + numberWnd, ConstInterface.MODIFIER_NONE, "", numberWnd);
				if (seconds == ConstInterface.OPENWIN_TIMER)
				{
					wd.setInOpenWinTimer(false);
				}
			}
			else if (guiManager.timerEventsPending() || hasExpressionHandlers())
			{
				try
				{
					wsavCurr = guiManager.getWindowsArrayElement(savCurrWnd);
					if (wsavCurr != null)
					{
						winSavCur = wsavCurr.getWinRef();
					}
					if (winSavCur == null || winSavCur.document == null || winSavCur.document.scripts == null || winSavCur.document.scripts.item("MGscript", 0) == null)
					{
						aborting = true;
					}
				}
				catch (System.SystemException e)
				{
					aborting = true;
				}

				if (!aborting)
				{
					callProcessEvent(ConstInterface.TIMER, "idle", "" + seconds, "", "", "" + savCurrWnd, ConstInterface.MODIFIER_NONE, "", numberWnd);
				}

				//not only execute the timers but send an idle event also
				//this fixes clocks and especially the MGC clock
				guiManager.executeTimers();
			}

			//this fix will handle the situation where the child window name wasn't set when the loaded event
			//was processed.
			handlePendingUnloadEvents();
		}

		private bool isParkable(System.String ctrlName, System.String win, System.String task)
		{
			int num;
			MGData mgd;
			Task tsk;

			bool ret = true;

			num = System.Int32.Parse(win);

			if (ctrlName != null && ctrlName.Length > 0)
			{
				if (task != null && task.Length > 0)
				{
					mgd = clientManager.getMgDataTab().getMGData(num);
					if (mgd != null)
					{
						tsk = mgd.getTask(task);
						if (tsk != null)
						{
							int prkngCtrHtmlIndex = guiManager.getctrlHtmlIdByName(tsk.getForm(), ctrlName);
							if (prkngCtrHtmlIndex != - 1)
							{
								ret = (System.Boolean) guiManager.callCSCommand(ConstInterface.C_CMD_IS_PARKABLE, new object[]{prkngCtrHtmlIndex}, num);
							}
							return ret;
						}
					}
				}
				else
				{
					mgd = clientManager.getMgDataTab().getMGData(num);
					if (mgd != null)
					{
						TasksTable tt = mgd.getTaskTab();
						if (tt != null)
						{
							for (int i = 0; i < tt.getSize(); i++)
							{
								tsk = tt.getTask(i);
								int prkngCtrHtmlIndex = guiManager.getctrlHtmlIdByName(tsk.getForm(), ctrlName);
								if (prkngCtrHtmlIndex != - 1)
								{
									ret = (System.Boolean) guiManager.callCSCommand(ConstInterface.C_CMD_IS_PARKABLE, new object[]{prkngCtrHtmlIndex}, num);
									return ret;
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// HELPER FUNCTION THAT GETS THE BOOLEAN WHICH INDICATES 
		/// WHETHER WE SHOULD NULLIFY WINDOW OR NOT
		/// </summary>
		/// <param name="winNum"
		/// >the window number
		/// </param>
		private bool getDoNullify(int winNum)
		{
			DOMWndData w = guiManager.getWindowsArrayElement(winNum);
			return w != null && w.getDoNullify();
		}

		//returns true if the window is from a frameset event
		private bool getIsFrameSet(int winNum)
		{
			bool ret = false;
			DOMWndData w = guiManager.getWindowsArrayElement(winNum);
			if (w != null)
			{
				ret = w.getIsFrameSet();
			}
			return ret;
		}

		/// <summary>
		/// Returns a boolean that indicates whetehr or not the window has already been loaded.
		/// </summary>
		/// <param name="winNum"
		/// >The number of the window
		/// </param>
		private bool getIsLoaded(int winNum)
		{
			bool ret = false;
			DOMWndData w = guiManager.getWindowsArrayElement(winNum);
			if (w != null)
			{
				ret = w.getIsLoaded();
			}
			return ret;
		}

		/// <summary>
		/// Calls the HELPER function to initiate the window name array and number the elements.
		/// </summary>
		/// <param name="openerNum"
		/// >The number of the opener for a child window.  -1 if this is the main window.
		/// </param>
		/// <param name="isMainWnd"
		/// >It true if this is the main window.  false if it is a child window.
		/// </param>
		/// <param name="isModal"
		/// >true if the child window is modal
		/// </param>
		/// <param name="newWndNum"
		/// >the number of the window on the client to which we need to initiate the window name array,
		/// that is the number of the window that was opened
		/// </param>
		private void  execInitNumbering(int openerNum, bool isMainWnd, bool isModal, int newWndNum)
		{
			DOMWndData data = guiManager.getWindowsArrayElement(openerNum);
			DOMWndData newWin = guiManager.getWindowsArrayElement(newWndNum);
			if (data != null && newWin != null)
			{
				data.initNumbering(isMainWnd, isModal, newWin, newWndNum);
			}
			else if (isMainWnd && newWndNum == 0)
			{
				mshtml.IHTMLWindow2 win = ((mshtml.IHTMLDocument2) clientManager.getContainer()).parentWindow;
				guiManager.addWnd(0);
				data = guiManager.getWindowsArrayElement(0);
				data.setWinRef(win);
				data.initNumbering(isMainWnd, isModal, data, newWndNum);
			}
		}

		/// <summary>
		/// HELPER METHOD WHICH IS USED TO LET THE EVENT PROCESSOR KNOW IF THE WINDOW IS CLOSING
		/// WE DO THE EXTRA CHECK BECAUSE THE WINDOW IS STILL OPEN WHILE WE ARE PROCESSING THE 
		/// BEFORE UNLOAD.  BETWEEN THE BEFORE UNLAOD AND ON UNLOAD, IT IS IMPORTANT TO KNOW THAT THE
		/// WINDOW IS ABOUT TO CLOSE.
		/// </summary>
		/// <param name="numWnd"
		/// >The number of the child window
		/// </param>
		private bool isWndClosed(int numWnd)
		{
			return guiManager.getWindowsArrayElement(0).isWndClosed(numWnd);
		}

		private bool getControlToClickBegin()
		{
			return guiManager.getWindowsArrayElement(currFocussedWnd).getControlToClickBegin();
		}

		private void  setControlToClickBegin()
		{
			guiManager.getWindowsArrayElement(currFocussedWnd).setControlToClickBegin(false);
		}

		private int getCntrlToClckArrlength()
		{
			return (guiManager.getWindowsArrayElement(currFocussedWnd).getControlToClick()).Count;
		}

		private void  resetControlToClick()
		{
			guiManager.getWindowsArrayElement(currFocussedWnd).resetControlToClick();
		}

		private DOMWndData.controlDetails getControlDetails(int idx)
		{
			return guiManager.getWindowsArrayElement(currFocussedWnd).getControlDetails4Idx(idx);
		}

		private void  closeDOMReferences(int winNum)
		{
			DOMWndData wdObj = guiManager.getWindowsArrayElement(winNum);
			guiManager.getWindowsArrayElement(winNum).closeDOMReferences(wdObj.getWinRef());
		}

		private void  setIsAborting(int winNum, bool isAborting)
		{
			guiManager.getWindowsArrayElement(winNum).setIsAborting(isAborting);
		}

		/// <summary>
		/// THIS METHOD DETERMINES IF A CONTROL IS A MAGIC SPECIAL
		/// </summary>
		/// <param name="name"
		/// >The name of the control
		/// </param>
		private bool isMagicSpecial(System.String name)
		{
			return name != null && (name.Equals(ConstInterface.MG_VCR) || name.Equals(ConstInterface.MG_EDIT) || name.Equals(ConstInterface.MG_CANCEL) || name.Equals(ConstInterface.MG_EXIT) || name.Equals(ConstInterface.MG_QUIT));
		}

		/// <summary>
		/// returns the number of the window that previously has focus.
		/// If there is no window, retun the current focus
		/// </summary>
		/// <param name="newWinNum">This is the number of the window which wants the focus</param>
		/// <param name="preventFocus">If true, it sets the focus as if to a different window
		/// but.  Then, it will call the on Unload event, but it won't change the focus......
		/// </param>
		/// <returns>the number of the window that previously had the focus</returns>
		protected internal int obtainFocus(int newWinNum, bool preventFocus)
		{
			int prevFocussedWnd = currFocussedWnd;
			bool wndIsModal = false;

			if (newWinNum == prevFocussedWnd)
			{
				return prevFocussedWnd;
			}
			
			mshtml.IHTMLWindow2 prevFocussedWndRef = clientManager.getWindowsArrayElement(prevFocussedWnd);
			DOMWndData wd = guiManager.getWindowsArrayElement(prevFocussedWnd);

			preventFocusExec = preventFocus;
			
			if (!isWndClosed(prevFocussedWnd))
			{
				if (prevFocussedWndRef.top != null)
				{
					try
					{
						mshtml.IHTMLWindow2 safeTop = wd.getSafeTop();
						wndIsModal = false;
						wndIsModal = (System.Boolean) safeTop.GetType().InvokeMember("ownerIsModal", System.Reflection.BindingFlags.GetProperty, null, safeTop, new System.Object[]{});
					}
					catch (System.Exception e)
					{
					}
				}
				
				//if the window that had the focus is a model, and it is not the top level parent of the window
				//that wants to obtain the focus, they we don't want to set the focus
				if (wndIsModal && (prevFocussedWndRef.top != clientManager.getWindowsArrayElement(newWinNum).top))
				{
					if (prevFocussedWndRef != null)
					{
						if (!isChildOf(prevFocussedWnd, newWinNum))
						{
							//update current focused window but do not set the focus to the window
							//use this call when we do get a Modal, but new Focussed Wnd is not a child of
							//the modalparent - so leave focus 
							setFocus(prevFocussedWnd);
						}
						else
						{
							//update current focused window and set the focus
							setCurrWndAndFocus(newWinNum);
						}
					}
					else
					{
						checkFocusOfClosedWnd(prevFocussedWnd);
					}
				}
				else if (wndIsModal && (prevFocussedWndRef.top == clientManager.getWindowsArrayElement(newWinNum).top))
				{
					setCurrWndAndFocus(newWinNum);
				}
				else
				{
					checkModelessWndLostFocus(prevFocussedWnd, newWinNum);
				}
			} // if (!isWndClosed(currFocussedWnd))
			else
			{
				checkFocusOfClosedWnd(prevFocussedWnd);
				if (prevFocussedWnd == currFocussedWnd)
				{
					setCurrFocussedWnd(newWinNum);
					setFocus(newWinNum);
				}
			}

			preventFocusExec = false;
			return currFocussedWnd;
		}

		private void  setCurrWndAndFocus(int wnd)
		{
			setCurrFocussedWnd(wnd);
			
			mshtml.IHTMLWindow2 win = clientManager.getWindowsArrayElement(wnd);
			if (win.@event == null || (!win.@event.type.Equals(ConstInterface.MOUSEDOWN)))
			{
				setFocus(wnd);
			}
		}

		private void  checkModelessWndLostFocus(int currWind, int numberWind)
		{
			DOMWndData window = null;

			int curWndModalParent = guiManager.getWindowsArrayElement(0).getModalParent(currWind); //none if -1
			if (curWndModalParent == -1)
			{
				//the curr window is not the child of a modal parent so it definetely has
				//the focus
				setCurrWndAndFocus(numberWind);
				return;
			}

			int newWndModalParent = guiManager.getWindowsArrayElement(0).getModalParent(numberWind);
			window = guiManager.getWindowsArrayElement(numberWind);
			if (window.getIsModal())
			{
				newWndModalParent = numberWind;
			}

			if (newWndModalParent == -1)
			{
				//the newer window is not the child of a modal parent or is not a modal
				//window itself so it doesn't get the focus
				setFocus(currWind);
				return;
			}

			if (isChildOf(curWndModalParent, newWndModalParent))
			{
				//the newer Window is either a child or a child of the child of the modalParent
				//of the curr window so it doesn't get the focus
				setFocus(currWind);
				return;
			}

			//both windows were children of the same parent
			setCurrWndAndFocus(numberWind);
		}

		private void  checkFocusOfClosedWnd(int currWnd)
		{
			// get opener
			int opener = guiManager.getWindowsArrayElement(0).getOpenerByNumber(currWnd);
			if (opener == -1)
			{
				opener = currFocussedWnd;
			}
			setCurrFocussedWnd(opener);
			if (currWnd != opener)
			{
				setFocus(opener);
			}
		}

		/// <summary>
		/// This method determines if a child is a child of a certain parent
		/// </summary>
		/// <param name="parent"
		/// >the parent to check
		/// </param>
		/// <param name="child"
		/// >the child being checked
		/// </param>
		private bool isChildOf(int parent, int child)
		{
			if (child == 0)
			{
				return false;
			}
			// get opener
			int opener = guiManager.getWindowsArrayElement(0).getOpenerByNumber(child);
			if (opener == -1)
			{
				return false;
			}
			if (opener == parent)
			{
				return true;
			}

			return isChildOf(parent, opener);
		}

		/// <summary>
		/// This seems to set the focus to the current window in the array pased in and then
		/// to the element in the document which currently has focus.  The active element
		/// is the element with focus in the doc.
		/// </summary>
		/// <param name="numWnd"
		/// >the number of the window to change focus
		/// </param>
		private void  setFocus(int numWnd)
		{
			if (preventFocusExec)
			{
				return ;
			}

			mshtml.IHTMLWindow2 wndRef = clientManager.getWindowsArrayElement(numWnd);
			if (wndRef == null || wndRef.closed || numWnd != currFocussedWnd)
			{
				return ;
			}

			try
			{
				if (wndRef.document.activeElement != null)
				{
					((mshtml.IHTMLElement2)wndRef.document.activeElement).focus();
				}
				else
				{
					wndRef.focus();
				}
			}
			catch (System.SystemException e)
			{
			}
		}

		protected internal int getCurrFocussedWnd()
		{
			return currFocussedWnd;
		}

		protected internal void  setCurrFocussedWnd(int newWndNum)
		{
			currFocussedWnd = newWndNum;
		}
		
		private bool hasExpressionHandlers()
		{
			int i;
			MGDataTable mds = clientManager.getMgDataTab();
			for (i = 0; i < mds.getSize(); i++)
			{
				MGData data = mds.getMGData(i);
				if (data != null && !data.isAborting())
				{
					if (data.getExpHandlers() != null)
					{
						if(data.getExpHandlers().getSize() > 0)
							return true;
					}
				}
			}
			
			return false;
		}
		
		private void  handlePendingUnloadEvents()
		{
			int nPending = 0;
			
			lock (pendingUnloadEvents.SyncRoot)
			{
				nPending = pendingUnloadEvents.Count;
			}
			
			for (int i = 0; i < nPending; i++)
			{
				JSeventDetails pending = getPendingUnload();
				if (pending.winNum > 0)
				{
					bool ret = callProcessEvent(pending.type, pending.ctrlName, pending.value_Renamed, pending.ctrlNumber, pending.tskId, "" + pending.winNum , pending.modifierKey, pending.keyCode, pending.winNum);
					if (ret)
					{
						clientManager.setWindowsArrayElement(pending.winNum, null);
					}
				}
			}
		}

        protected internal bool callProcessEvent(System.String type,
                                                                  System.String name, 
                                                                    System.String val, 
                                                               System.String srcNum, 
                                                                     System.String tsk, 
                                                                 System.String winNum, 
                                                                   char modifier, 
                                                              System.String keyCode,
                                                                     int numberWnd)
        {
            System.String process_ret;

			DOMWndData wndata = guiManager.getWindowsArrayElement(System.Int32.Parse(winNum));
			System.String activeCtrlName = null;
			System.String activeCtrlNumber = null;
			System.String activeCtrlTskId = null;
			bool isActiveCtrlParkable = false;
			

			// the active control is not looked up for the window name timer event
			// while no window is being opened
			if (!(type.Equals(ConstInterface.TIMER) && val != null && val.Equals(ConstInterface.OPENWIN_TIMER_STR) && guiManager.getOpenWinState() == ConstInterface.OPENWIN_STATE_NONE))
			{
				if (type.Equals(ConstInterface.TIMER) || type.Equals(ConstInterface.MOUSEOVER) || type.Equals(ConstInterface.MOUSEDOWN) || type.Equals(ConstInterface.MOUSEUP) || type.Equals(ConstInterface.MOUSEOUT) || type.Equals(ConstInterface.MOUSEMOVE))
				{
					try
					{
						if (wndata != null)
						{
							if (wndata.getWinRef() != null && wndata.getWinRef().document != null && wndata.getWinRef().document.activeElement != null)
							{
								mshtml.IHTMLElement activeElem = wndata.getWinRef().document.activeElement;
								activeCtrlNumber = getElementNumber(activeElem);
								System.Object nameAttr = activeElem.getAttribute("name", 0);
								activeCtrlTskId = activeElem.getAttribute("tsk", 0) as System.String;
								if (activeCtrlNumber != null && nameAttr is System.String)
								{
									activeCtrlName = (System.String) nameAttr;
									isActiveCtrlParkable = isParkable(activeCtrlName, winNum, activeCtrlTskId);
								}
							}
						}
					}
					catch (System.Exception e)
					{
						activeCtrlName = null;
						activeCtrlNumber = null;
						activeCtrlTskId = null;
					}
				}
			}
			
			if (wndata == null || wndata.getWinRef() == null)
			{
				return true;
			}
            do 
            {
				bool isCtrlParkable =
							name != null && !name.Equals("") && !name.Equals("idle") && isParkable(name, winNum, tsk);
				
                process_ret = clientManager.processEvent(type,
                                                                                          name, 
                                                                                           val, 
                                                                                        srcNum,
                                                                                           tsk,
                                                                                        winNum, 
                                                                                      modifier, 
                                                                                       keyCode,
                                                                                      isCtrlParkable,
															activeCtrlName,
															activeCtrlNumber,
															activeCtrlTskId,
															isActiveCtrlParkable);
                if (process_ret.Equals(ConstInterface.PROCESS_EVENT_RETRY))
                {
                    //	try to sleep a little bit
                    try
                    {
                        System.Threading.Thread.Sleep(30);
                    }
                    catch (System.Threading.ThreadInterruptedException e)
                    {
                        // ignore
                    }

                }
                // since we use 2 threads, look if the window is aborting during a retry
                // this fixes: retry while unloading causes C/S access on closed window
            }
            while (!(guiManager.getWinAbortFlag(numberWnd)) && process_ret.Equals(ConstInterface.PROCESS_EVENT_RETRY));

            if (process_ret.Equals(ConstInterface.PROCESS_EVENT_OK))
            {
                clientManager.resetInJsLoop();
            }
            
            if (( (process_ret.Equals(ConstInterface.PROCESS_EVENT_UNLOAD_DELAYED)) || (process_ret.Equals(ConstInterface.PROCESS_EVENT_BUSY_EXIT))))
            {
                return false;
            }
            return true;
        }
     }
}
