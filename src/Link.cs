/*
 * Links a task's form fields to a cached lookup table and fills them from the matching table
 * record. fillData must run first: it parses the link's XML attributes, finds or registers the
 * cached table, and sets the key, direction, condition and found-flag field. getLinkedRecord then,
 * for a given record, checks the condition, computes the field ranges, sorts the table and
 * fetches. A match is copied into the link fields; no match, or a false condition, resets them to
 * their initial values. Both paths store the fetched position and write "1" or "0" to the
 * found-flag field.
 */
using System;
using System.Collections;

namespace browserClient
{
	/// <summary>
	/// Links are used to connect between a table and a file (a data view).
	/// To get a certain record from the table, the link is defined by a set of parameters for the search
	/// in the table, such as the fields used, how the table is sorted, etc.
	/// The link object stores the search parameters and provides a method for the search.
	/// </summary>
	class Link
	{
		private Task task;
		private ClientManager clientManager;
		private XMLparser xmlParser;

        private int id;
		private TableCache table;
		private int keyIdx;
		private char dir;			// 'B' - both, 'A' - ascending, 'D' - descending
		private YesNoExp cond;
		private string lastFetchRecPos;
        /// <summary>
        /// Id of the task field that receives the found flag, looked up through task.getField.
        /// </summary>
        private int retFieldId = -1;

        /// <summary>
        /// Built lazily on the first getLinkedRecord call from the link fields that have a range,
        /// then reused on later calls.
        /// </summary>
        private ArrayList loc;	// Ranges - list of locations

        /// <summary>
        /// Link constructor - defines a new link by parameters
        /// </summary>
        /// <param name="tsk"></param>
		protected internal Link(Task tsk)
		{
			task = tsk;
            clientManager = task.getClientManager();
            xmlParser = clientManager.getXMLParser();
			// Stays -1 until the XML supplies a key attribute.
			keyIdx=-1;
			// Defaults to true, so a link without a condition attribute always searches.
			cond = new YesNoExp(true);
		}

        /// <summary>
        /// Fill a link object's members from a XML string
        /// </summary>
        protected internal void fillData()
        {
            ArrayList tokensVector;

            // Searches for the element terminator from the parser's current position, so the
            // parser must already point at this link's element.
            int linkEndPos = xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_TERM, xmlParser.getCurrIndex());

            // When no terminator is found, only an error is logged and the parser index is left
            // unchanged.
            if (linkEndPos != -1 && linkEndPos < xmlParser.getXMLdata().Length) {
                string linkData = xmlParser.getXMLsubstring(linkEndPos);

                // Skips past the link tag name so the next substring holds only the attributes.
                xmlParser.add2CurrIndex(linkData.IndexOf(ConstInterface.MG_TAG_LINK) + ConstInterface.MG_TAG_LINK.Length);
                // The tokens alternate attribute name and value, which initElements walks in
                // pairs.
                tokensVector = XMLparser.getTokens(xmlParser.getXMLsubstring(linkEndPos), ConstInterface.XML_ATTR_DELIM);
                initElements(tokensVector);
                // Moves past the terminator so the next element is parsed from after this link.
                xmlParser.setCurrIndex(linkEndPos + ConstInterface.TAG_TERM.Length);
            } else {
                clientManager.writeErrorToLog("in Link.FillData() out of string bounds");
            }
        }

        /// <summary>
        /// Initialize the link's members from xml data
        /// </summary>
        /// <param name="tokensVector"></param>
        private void initElements(ArrayList tokensVector)
        {
            string attrName, attrVal;

            // Reads the tokens two at a time, so an odd token count would index past the end.
            for ( int i = 0; i < tokensVector.Count; i+=2 ) {
                attrName = (string)tokensVector[i];
                attrVal = (string)tokensVector[i+1];
                if (attrName.Equals(ConstInterface.MG_ATTR_ID)) {
                    id = XMLparser.getInt(attrVal);
                } else if (attrName.Equals(ConstInterface.MG_ATTR_CACHED_TABLE)) {
                    // Reusing the existing cache entry means every link naming the same table
                    // shares one TableCache.
                    if (clientManager.getTableCacheManager().tableExists(attrVal)) {
                        // cached table exists
                        table = clientManager.getTableCacheManager().getTableById(attrVal);
                    } else {
                        // unknown cached table - need to add to TableCacheMgr
                        table = new TableCache(attrVal, clientManager);
                        clientManager.getTableCacheManager().insertTable(table);
                    }
                } else if (attrName.Equals(ConstInterface.MG_ATTR_IDENT)) {
                    // Acts on the table set earlier in this loop, so the cached-table attribute
                    // must come before the ident attribute in the XML.
                    table.setTableIdent(attrVal);
                } else if (attrName.Equals(ConstInterface.MG_ATTR_KEY)) {
                    keyIdx = XMLparser.getInt(attrVal);
                } else if (attrName.Equals(ConstInterface.MG_ATTR_DIR)) {
                    // Only the first character of the value is kept.
                    dir = attrVal[0];
                } else if (attrName.Equals(ConstInterface.MG_ATTR_COND) || attrName.Equals(ConstInterface.MG_ATTR_COND_RES)) {
                    // Both condition attributes feed the same cond object.
                    cond.setVal(task, attrVal);
                } else if (attrName.Equals(ConstInterface.MG_ATTR_RET_VAL)) {
                    retFieldId = XMLparser.getInt(attrVal);
                } else {
                    clientManager.writeErrorToLog("in Link.initElements unrecognized attribute " + attrName);
                }
            }
        }

        /// <summary>
        /// Get the linked record from the table according to the link's search parameters.
        /// When this function is called the form is already loaded and the currRec is taken
        /// from the task's dataview
        /// </summary>
        /// <param name="curRec"></param>
        /// <returns></returns>
        protected internal bool getLinkedRecord(Record curRec)
        {
            // Fetches the form fields that belong to this link, matched by the link id.
            ArrayList linkFlds = task.getDataView().getFieldsTab().getLinkFileds(id);
            bool retVal = false;

            if (cond.getVal()) 
            {
                // On the first call loc is built and each range computed; on later calls the same
                // ranges are only recomputed against the current values.
                if (loc==null)
                {	// need to set loc vector
                    loc = new ArrayList();
                    for (int i=0; i<linkFlds.Count; i++)
                    {
                        Field curFld = (Field)linkFlds[i];
                        Range currFldLoc = curFld.getLoc();
                        if (currFldLoc!=null)
                        {
                            loc.Add(currFldLoc);
                            currFldLoc.compute();
                        }
                    }
                } // end if need to set loc vector
                else
                {	// compute Ranges
                    for (int i=0; i<loc.Count; i++) {
                        ((Range)(loc[i])).compute(); 
                    }
                }

                // Sorting by key index and direction comes before the fetch, so the fetch searches
                // the table in the link's order.
                table.sortTable(keyIdx, dir);
                Record tableRec = table.fetch(loc);
                if (tableRec == null)
                {	// reset fields
                    // No match: the fields fall back to their initial values and the found flag is
                    // written as "0".
                    initRec(curRec, linkFlds, false);
                }
                else
                {	// copy record
                    retVal = true;
                    copyLinkFldToRec(curRec, linkFlds, tableRec, true);
                }
            }
            else 
            {	// copy initial value
                // A false condition is treated like a failed search, and the method returns false.
                initRec(curRec, linkFlds, false);
            }        	  

            return retVal;
        }

        /// <summary>
        /// Copy link field to record with return value
        /// </summary>
        /// <param name="curRec"></param>
        /// <param name="linkFlds"></param>
        /// <param name="tableRec"></param>
        /// <param name="retVal"></param>
        private void copyLinkFldToRec(Record curRec, ArrayList linkFlds, Record tableRec, bool retVal)
        {
            // Kept so getLastFetchedDbPos can report which table record filled the fields.
            lastFetchRecPos = tableRec.getDbPosVal();
            for (int i = 0; i < linkFlds.Count; i++) 
            {
                Field curFld = (Field)linkFlds[i];
                // Each form field is filled from the table column given by its cached field id,
                // not by its own id.
                curRec.setFieldValue(curFld.getId(), tableRec.getFieldValue(curFld.getCachedFldId()), false);
                curRec.clearFlag(curFld.getId(), 2);
                curFld.invalidate(true, false);
            }

            Field retField = task.getField(retFieldId);
            if (retField != null)
            {
                curRec.setFieldValue(retField.getId(), (retVal == true) ? "1" : "0", false); 
                retField.invalidate(true, false);
            }
        }

        /// <summary>
        /// Initialize current record with return value
        /// </summary>
        /// <param name="currRec"></param>
        /// <param name="linkFlds"></param>
        /// <param name="retVal"></param>
        private void initRec(Record currRec, ArrayList linkFlds, bool retVal)
        {
            // "#" marks that no table record was fetched.
            lastFetchRecPos = "#";
            for (int i = 0; i < linkFlds.Count; i++) 
            {
                Field curFld = (Field)linkFlds[i];
                currRec.setFieldValue(curFld.getId(), curFld.getInitExpVal(), false);
                curFld.invalidate(true, false);
            }

            // When no found-flag field is configured, getField is expected to return null and the
            // flag write is skipped.
            Field retField = task.getField(retFieldId);
            if (retField != null) 
            {
                currRec.setFieldValue(retField.getId(), (retVal == true) ? "1" : "0", false); 
                retField.invalidate(true, false);
            }
        }

        /// THe link id
        protected internal int getId() { return id; }

        /// <summary>
        /// Get last position of fetched linked record (the record fetched by this link)
        /// </summary>
        /// <returns></returns>
        protected internal string getLastFetchedDbPos() 
        { 
            return lastFetchRecPos; 
        }

        /// <summary>
        /// Returns the same field that copyLinkFldToRec and initRec write the found flag into.
        /// </summary>
        protected internal Field getRetField() { return task.getField(retFieldId); }
	}
}
