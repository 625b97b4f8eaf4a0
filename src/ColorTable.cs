/*
 * Holds the page's color list, read from one color-table tag, and answers foreground and
 * background lookups by 1-based index. fillData finds the tag through the shared parser and hands
 * its attribute tokens to initElements, which stores the color string. It then moves the parser
 * past the tag. getFG and getBG turn an index into an offset into that string and use getColor to
 * cut out a six-character color, substituting defaults when the slot is out of range. fillData
 * must run before any lookup so the color string is set.
 */
using System;
using System.Collections;
namespace browserClient
{
	
	/// <summary>
	/// ColorTable is the table that contains colors to be used in a page UI.
	/// The colors are represented in the markup language by <MG->
	/// </summary>
	internal class ColorTable
	{
		/// <summary>
		/// Six characters long, so it fills a whole color slot; getBG reports it as transparent
		/// while getFG returns it unchanged.
		/// </summary>
		private const string TRANSPARENT_COLOR_CODE = "TRANSP";
		
		/// <summary>
		/// Packed color list in which entry idx takes 12 characters starting at (idx - 1) * 12,
		/// foreground first, then background.
		/// </summary>
		private string colors;
		
		private readonly ClientManager clientManager;
		
		/// <summary> The ColorTable constructor.</summary>
		protected internal ColorTable(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}
		
		/// <summary> Initializes the object data from the XML data.</summary>
		protected internal virtual void  fillData()
		{
			ArrayList tokensVector; //contains type: String
			XMLparser xmlParser = clientManager.getXMLParser();
			
			//search the next color tag
			int index = xmlParser.getXMLdata().IndexOf(ConstInterface.TAG_TERM, xmlParser.getCurrIndex());
			
			//if the color tag is found
			if ((index != - 1) && (index < xmlParser.getXMLdata().Length))
			{
				string colorTagStr = xmlParser.getXMLsubstring(index);
				// Advances the parser by the position of the color table tag name in that
				// substring plus the name's length.
				xmlParser.add2CurrIndex(colorTagStr.IndexOf(ConstInterface.MG_TAG_COLORTABLE) + ConstInterface.MG_TAG_COLORTABLE.Length);
				
				tokensVector = XMLparser.getTokens(xmlParser.getXMLsubstring(index), ConstInterface.XML_ATTR_DELIM);
				clientManager.writeDevToLog("in ColorTable.FillData: " + tokensVector);
				
				//init the fields as read from the xml
				initElements(tokensVector);
				// Leaves the parser just after the tag terminator so the next reader starts at the
				// following tag.
				xmlParser.setCurrIndex(index + ConstInterface.TAG_TERM.Length);
			}
			else
			{
				clientManager.writeErrorToLog("in ColorTable.FillData() out of string bounds");
			}
		}
		
		/// <summary> Intializes the object elements from the tokens list read from the XML.
		/// 
		/// </summary>
		/// <param name="tokensVector">is the list of tokens from the XML
		/// </param>
		private void  initElements(ArrayList tokensVector)
		{
			{
				string attribute, value;
				// Tokens alternate attribute and value, hence the step of 2; a repeated value
				// attribute overwrites the earlier one.
				for (int j = 0; j < tokensVector.Count; j += 2)
				{
					attribute = (string) tokensVector[j];
					value = (string) tokensVector[j + 1];
					clientManager.writeDevToLog(attribute + " value: " + value);
					
					if (attribute.Equals(ConstInterface.MG_ATTR_VALUE))
					{
						colors = value;
					}
					else
					{
						clientManager.writeErrorToLog("in ColorTable.initElements(): unknown  attribute: " + attribute);
					}
				}
			}
			clientManager.writeDevToLog("End Colors: " + colors);
		}
		
		/// <summary> represents a background color, at the specified index.
		/// 
		/// </summary>
		/// <param name="idx">is the index.
		/// </param>
		protected internal virtual string getBG(int idx)
		{
			// The background is the second half of a 12-character entry; for example, idx 3 gives
			// 2 * 12 + 6 = 30.
			int startIndex = (idx - 1) * 12 + 6;
			
			string result = getColor(startIndex);
			if (result == null)
			{
				// An out-of-range slot falls back to black.
				result = "000000";
			}
			else if (result.Equals(TRANSPARENT_COLOR_CODE))
			{
				result = "transparent";
			}
			return result;
		}
		
		/// <summary> represents a foreground color at the specified index.
		/// 
		/// </summary>
		/// <param name="idx">is the index.
		/// </param>
		protected internal virtual string getFG(int idx)
		{
			// For example, idx 3 gives 24; an out-of-range slot falls back to white.
			int startIndex = (idx - 1) * 12;
			
			string result = getColor(startIndex);
			if (result == null)
			{
				result = "FFFFFF";
			}
			return result;
		}
		
		/// <summary> Use this method to get a color definition (RGB).
		/// 
		/// </summary>
		/// <param name="start">is the index where the color starts in the colors list string.
		/// </param>
		private string getColor(int start)
		{
			int end = start + 6;
			// Slots that start before 0 or run past the string give null, so idx 0 or an idx
			// beyond the last full entry yields the caller's default.
			if (start < 0 || end > colors.Length)
			{
				clientManager.writeErrorToLog("in ColorTable.getColor(): Illegal index");
				return null;
			}
			return colors.Substring(start, (end) - (start));
		}
	}
}
