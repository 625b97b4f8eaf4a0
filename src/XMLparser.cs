/*
 * Holds one XML message as a string with a read position, lets callers peek at tag names and
 * advance the position, and saves and restores that state on a stack of (position, text, match
 * index) triples. Static helpers split attribute lists into name/value pairs, escape and unescape
 * special characters through a one-pass multi-pattern replacer, and pad, trim or reverse strings.
 * A scrambled payload is a key character followed by a column transposition that scramble writes
 * and unScramble reverses; a key of ',' marks a compressed payload instead. Table-cache and
 * task-URL data are unescaped, unscrambled and then loaded or spliced into the current text, and
 * blob cell values are converted between ANSI and Unicode when copied.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace browserClient
{
	/// <summary>
	/// XMLparser is a class that parses and encodes the XML documents sent to the client.
	/// </summary>
	internal class XMLparser
	{
	
		/// <summary>
		/// Upper bound of the scramble offset; randomScramble lowers it to half the square root of
		/// the payload length when that is smaller.
		/// </summary>
		private const int XML_MAX_RANDOM		= 47;
		/// <summary>
		/// Key character that marks a compressed, not transposed, payload in unScramble.
		/// </summary>
		private const char XML_ZIP_FLAG      =  ',';

		/// <summary>
		/// Lower bound of the scramble offset, likewise raised to minus half the square root of the
		/// length.
		/// </summary>
		private static int XML_MIN_RANDOM = -48;
		/// <summary>
		/// An offset equal to this is bumped by one in randomScramble; -20 plus 80 would give key
		/// char 60, '&lt;'.
		/// </summary>
		private static int XML_ILLEGAL_RANDOM = -20;
		/// <summary>
		/// Cached on first use by copyAndCheckBlobPrefix and shared by all instances; unicodeToAnsi
		/// and ansiToUnicode read it.
		/// </summary>
		private static System.Text.Encoding ansiEncoding = null;

		public static System.Random Random = new System.Random();
		
		/// <summary>
		/// Message text being parsed; currIndex is a position in it, and every tag helper reads
		/// from there.
		/// </summary>
		private string XMLdata = "";
		private int currIndex;
        /// <summary>
        /// Index into the pattern array of the match most recently found by indexOf, or -1 when
        /// none remains; searchAndReplace uses it to pick the replacement.
        /// </summary>
        private int SARindex;
		Compressor zipper = new Compressor();

		/// <summary>
		/// Stack of saved parser states, three entries per push: currIndex, XMLdata, SARindex.
		/// </summary>
		System.Collections.ArrayList History = new System.Collections.ArrayList();
		System.Text.Encoding unicodeEncoding = System.Text.Encoding.Unicode;

		/// <summary>
		/// Second unescape pass, for scrambled data only: an escaped backslash, backslash-n and
		/// backslash-r become a backslash, a newline and a carriage return.
		/// </summary>
		string[] from = new string[]{"\\\\", @"\n", "\\r"};
		string[] to = {@"\", "\n", "\r"};

		/// <summary>
		/// First unescape pass, always applied: an escaped backslash and backslash-dash become a
		/// backslash and a dash.
		/// </summary>
		string[] fromRem = new string[]{"\\\\", @"\-"};
		string[] toRem = { @"\", "-"};

		private ClientManager clientManager;
		/// <summary>
		/// Reusable buffer of spaces for padStr, replaced only when a longer pad is needed.
		/// </summary>
		private char[] paddingSpaces;

		protected internal XMLparser (ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		/// <summary>
		/// Removes only trailing ' ' characters, not tabs or other whitespace; null and empty input
		/// come back unchanged, and an all-space string becomes empty.
		/// </summary>
		protected internal static string rtrim (string str)
		{
			if (str == null || str.Length == 0)
				return str;
			int i;
			for (i = str.Length - 1; i >= 0 && str[i] == ' '; --i);
			++i;
			if (i < str.Length)
				return str.Substring (0, i);
			return str;
		}

		/// <summary>
		/// Strips at most one copy of strToDelete from the front and one from the back, e.g. "abc"
		/// in quotes with a quote gives abc; returns null rather than an empty string when nothing
		/// is left.
		/// </summary>
		protected internal static string DeleteStringsFromEnds (string str, string strToDelete)
		{
			if (str.StartsWith (strToDelete))
			    str = str.Substring (strToDelete.Length);
			if (str.EndsWith (strToDelete))
			    str = str.Substring (0, str.Length - strToDelete.Length);
			if (str.Length == 0)
				return null;
			return str;
		} //DeleteStringsFromEnds

		/// <summary>
		/// Splits an attribute list into alternating names (even positions) and values (odd
		/// positions). With isMagicXML, empty values first become a single space so the split keeps
		/// them, and names are trimmed and lose a trailing '='. E.g. with delimiter '"', name="x"
		/// id="" yields name, x, id and a single space.
		/// </summary>
		protected internal static System.Collections.ArrayList getTokens (string str, string delimiter, bool isMagicXML)
		{
			int i;
			System.Collections.ArrayList tokens = new System.Collections.ArrayList ();
			string token = null;
			if (isMagicXML)
			    str = convertEmptyAttrs (str.Trim ());
			string[] strings = tokenize (str, delimiter);
			for (i = 0; i < strings.Length; i ++)
			    {
				token = strings[i];
				// Only names, at even positions, are cleaned; values keep their spaces.
				if (i % 2 == 0)
{
				    if (isMagicXML)
					{
					    token = token.Trim ();
					    if (token.EndsWith ("="))
						token = token.Substring( 0, token.Length - 1);
					}
}
				if (token == null)
				    throw new System.ApplicationException ("in xmlParser.getTokens() null token value");
				tokens.Add (token);
			    }
			return tokens;
		} //getTokens

		/// <summary>
		/// Same as the three-argument form with empty-value and name cleanup turned on.
		/// </summary>
		protected internal static System.Collections.ArrayList getTokens (string str, string delimiter)
		{
			return getTokens (str, delimiter, true);
		} //getTokens
	
		/// <summary>
		/// Inserts a space between every pair of adjacent quotes, so "" becomes " "; the search
		/// resumes at the same index, which now holds quote-space-quote and no longer matches.
		/// </summary>
		private static string convertEmptyAttrs (string str)
		{
			int indexOfEmptyAttr = 0;
			string emptyAttr = "\"\"";
			while ((indexOfEmptyAttr = str.IndexOf (emptyAttr, indexOfEmptyAttr)) != -1)
		    		str = str.Substring (0, indexOfEmptyAttr + 1) + " " + str.Substring (indexOfEmptyAttr + 1);
			return str;
		}
		
		/// <summary>
		/// Decodes in one left-to-right pass, so a decoded backslash is never read as the start of
		/// another escape: the text backslash, backslash, q becomes a backslash followed by q, not
		/// a quote.
		/// </summary>
		protected internal virtual string ChangeSpecial(string str) 
		{
			string[] from = {"\\\\", "\\q", "\\o", "\\l", "\\g", "\\e", "\\r", "\\n"};
			string[] to =   {"\\",   "\"", "'", "<", ">", "=", "\r", "\n"};
			str = searchAndReplace(str, from, to);
			return str;
		} //ChangeSpecial

		/// <summary>
		/// Encodes in one pass; an existing backslash is doubled so it stays distinct from the
		/// escapes, e.g. a="b" becomes a\e\qb\q. Apostrophes are not encoded here, though
		/// ChangeSpecial accepts \o.
		/// </summary>
		protected internal virtual string ChangeToSpecial(string str) 
		{
			string[] from = {"\\", "\"", "<", ">", "=", "\r", "\n"};
			string[] to =   {"\\\\", "\\q", "\\l", "\\g", "\\e", "\\r", "\\n"};

			str = searchAndReplace(str, from, to);

			return str;
		} //ChangeToSpecial

		/// <summary>
		/// Replaces every non-overlapping occurrence of from, scanning left to right without
		/// rescanning inserted text; e.g. aaa with aa replaced by b gives ba. Returns the same
		/// string when from does not occur.
		/// </summary>
		protected internal static string searchAndReplace(string str, string from, string to) 
		{
			int loffset = -1;
			int beginIndex = 0;

			if ((loffset = str.IndexOf(from)) == -1)
				return str;

			System.Text.StringBuilder buf = new System.Text.StringBuilder(str.Length);
            
			while (loffset != -1) 
			{
				buf.Append(str.Substring(beginIndex, loffset - beginIndex) + to);
				loffset = loffset + from.Length;
				beginIndex = loffset;
				loffset = str.IndexOf(from ,beginIndex);
			}
			buf.Append(str.Substring(beginIndex));

			return buf.ToString();
		} //searchAndReplace

		/// <summary>
		/// Applies the single-pattern replace to each element in place; null elements and elements
		/// without a match are left as they are. Elements must be strings, or the cast throws.
		/// </summary>
		protected internal static void searchAndReplace(System.Collections.ArrayList vec, string from, string to)
		{
			if (vec == null)
				return;

			int size = vec.Count;
			string curr;

			for (int i = 0; i < size; i++)
			{
				curr = (string)vec[i];
				if (curr == null || (curr.IndexOf(from) == -1))
					continue;

				curr = searchAndReplace(curr, from, to);
				vec[i] = curr;
			}
		} //searchAndReplace

		/// <summary>
		/// Replaces several patterns in a single pass: at each step the earliest match of any
		/// pattern is replaced by the entry of to at the same index, then scanning continues after
		/// that match. to must be at least as long as from. Sets the shared SARindex, which push
		/// and pop save with the rest of the state.
		/// </summary>
		protected internal virtual string searchAndReplace(string str, string[] from, string[] to) 
		{
			int loffset = -1;
			int beginIndex = 0;
			SARindex = 0;

			// indexOf nulls out patterns that no longer occur, so it works on a copy; the field
			// arrays from and fromRem are reused on every call and would otherwise lose entries.
			string[] fromValues = new string[from.Length];
			from.CopyTo(fromValues, 0);
			if ((loffset = indexOf(str, fromValues, beginIndex)) == -1)
				return str;

			System.Text.StringBuilder buf = new System.Text.StringBuilder(str.Length);
 
			while (loffset != -1) 
			{
				buf.Append(str.Substring(beginIndex, loffset - beginIndex) + to[SARindex]);
				loffset = loffset + fromValues[SARindex].Length;
				beginIndex = loffset;
				loffset = indexOf(str ,fromValues, beginIndex);
			}
			buf.Append(str.Substring(beginIndex));
			return buf.ToString();
		} //searchAndReplace

		/// <summary>
		/// Returns the smallest position at or after offset where any non-null pattern occurs and
		/// records that pattern in SARindex; on a tie the lower array index wins. A pattern that is
		/// not found is set to null, since it cannot appear later in the same string, so later
		/// calls skip it.
		/// </summary>
		private int indexOf (string str, string[] strings, int offset)
		{
			int icount, minimum = -1;

			for (icount = 0; icount < strings.Length; icount++)
			{
				if (strings[icount] != null)
				{
					int pos = str.IndexOf(strings[icount], offset);
					if (pos == -1) 
					    strings[icount] = null;
					else if ((pos < minimum) || (minimum == -1))
					{
					    minimum = pos;
					    SARindex = icount;
					}
				}
			} //for

			if (minimum > -1) 
			    return minimum;

			SARindex = -1;
			return -1;
        } //indexOf

		/// <summary>
		/// Returns the tag name at currIndex without moving currIndex: the text up to the next
		/// TAG_CLOSE is taken, its first character is skipped, and the name runs from the first
		/// letter or '/' to the first space. E.g. &lt;task id="1" gives task and &lt;/task gives
		/// /task. Null when fewer than two characters remain, no TAG_CLOSE follows or no letter is
		/// found.
		/// </summary>
		protected internal virtual string getNextTag()
		{
			int uplim = XMLdata.Length - 1;
			if ((uplim - currIndex) <= 0)
				return null;

			int endOfTag = -1;
			endOfTag= XMLdata.IndexOf(ConstInterface.TAG_CLOSE, currIndex);
			
			if(endOfTag == -1)
				return null;

			string tagName = XMLdata.Substring(currIndex, (endOfTag - currIndex));
			int i = 1;

			for(; i < tagName.Length; i++)
			{
				char curr = tagName[i];
				if (char.IsLetter(curr) || curr == '/')
				{
					int blank = tagName.IndexOf(" ", i);
					if(blank == -1)
						return tagName.Substring(i);
					else
						return tagName.Substring(i, blank - i);
				}
			}
			return null;
		} //getNextTag

		/// <summary>
		/// Text from currIndex up to, but not including, endContext.
		/// </summary>
		protected internal virtual string getXMLsubstring(int endContext)
		{
			return XMLdata.Substring(currIndex, endContext - currIndex);
		} //getXMLsubstring

		/// <summary>
		/// Moves currIndex one past the start of the next TAG_CLOSE; if none remains, IndexOf gives
		/// -1 and currIndex becomes 0.
		/// </summary>
		protected internal virtual void setCurrIndex2EndOfTag()
		{
			currIndex = XMLdata.IndexOf(ConstInterface.TAG_CLOSE, currIndex) + 1;
		} //setCurrIndex2EndOfTag
		
		/// <summary>
		/// Strips surrounding double quotes before parsing, so "12" in quotes gives 12; int.Parse
		/// throws on anything else that is not an integer.
		/// </summary>
		protected internal static int getInt(string valueStr)
		{
			char[] chars = {'\"'};
			string s = valueStr.Trim(chars);
			return int.Parse(s);
		} //getInt

		/// <summary>
		/// True only when the first character is '1'; a quoted value such as "1" in quotes is
		/// false, and an empty string throws.
		/// </summary>
		protected internal static bool getBoolean(string valueStr)
		{
			return (valueStr[0] == '1');
		} //getBoolean

		protected internal virtual int getCurrIndex() 
		{
			return currIndex;
		} //getCurrIndex

		protected internal virtual string getXMLdata() 
		{
			return XMLdata;
		} //getXMLdata

		protected internal virtual void add2CurrIndex(int add) 
		{
			currIndex += add;
		} //add2CurrIndex

		protected internal virtual void setCurrIndex(int index)
		{
			currIndex = index;
		} //setCurrIndex

		/// <summary>
		/// Stores the text trimmed of surrounding whitespace; the position is not reset, so callers
		/// set currIndex separately.
		/// </summary>
		protected internal virtual void setXMLdata(string data)
		{
			if (data != null)
				XMLdata = data.Trim();
			else
				XMLdata = null;
		} //setXMLdata

		/// <summary>
		/// Saves the full parser state so a nested message can be parsed and the previous one
		/// resumed with pop.
		/// </summary>
		protected internal virtual void push()
		{
			History.Add(currIndex);
			History.Add(XMLdata);
			History.Add(SARindex);
		} //push

		/// <summary>
		/// Restores the most recent push in reverse order and drops it; each pop needs a matching
		/// earlier push, since an empty History throws.
		/// </summary>
		protected internal virtual void pop()
		{
			int hSize = History.Count;
			SARindex = (int)History[hSize - 1];
			XMLdata = (string)History[hSize - 2];
			currIndex = (int)History[hSize - 3];
			History.RemoveRange(hSize - 3, 3);
		} //pop

		/// <summary>
		/// Decodes a payload whose first non-whitespace character at or after beginOffSet is the
		/// key and whose character at endOffSet is a trailer that is dropped. A key of ',' means
		/// compressed data; any other key gives the column width used by scramble.
		/// </summary>
		protected internal virtual string unScramble(string in_Renamed, int beginOffSet, int endOffSet)
		{
			// Excludes the trailer, the '_' that scramble appends.
			endOffSet -= 1;

			// locate is the first payload character, just after the key.
			int locate = locateScramble(in_Renamed, beginOffSet); 
			char key = in_Renamed[locate - 1];

			if(key == XML_ZIP_FLAG)
			{
				char[] in_RenamedCh = null;
				char[] plainData;
				byte[] plainBytes;
				string plainText = null;

				int len =0;
				if (clientManager.getEnvironment().getDebugLevel() > 1)
				{
					// Debug form: the payload is read as pairs of digit characters, each pair
					// giving one char as 16 × first + second, e.g. 41 gives 65.
					in_RenamedCh = new char[(endOffSet - locate + 1) / 2];

					for ( int i = locate; i <= endOffSet; i+= 2)
					    in_RenamedCh[len++] = (char)(16 * char.GetNumericValue(in_Renamed[i]) + char.GetNumericValue(in_Renamed[i + 1]));
				}
				else
				{
				    // Otherwise the payload is Base64 text.
				    in_RenamedCh = Base64.decode(in_Renamed.Substring(locate, endOffSet + 1 - locate)).ToCharArray();
				    len = in_RenamedCh.Length;
				}
                
				plainData = zipper.deCompress(in_RenamedCh, 0, len - 1);

				// Each decompressed char is cut to a byte and the bytes are read as UTF-16 little
				// endian, so two bytes make one character of the result.
				plainBytes = new byte[plainData.Length];
				for (int i = 0; i < plainData.Length; i++)
				    plainBytes[i] = (byte)plainData[i];

				try
				{
					plainText = unicodeEncoding.GetString(plainBytes);
				}
				catch (System.IO.IOException)
				{
					if (plainText == null)
						throw new System.ApplicationException("Unable to parse server message");
				}
				return plainText;
			}

			// Reverses scramble's column transposition. With times = inSize / offSet and remains =
			// inSize % offSet, the first remains columns hold times + 1 chars and the rest hold
			// times; pass h picks the h-th char of every column. E.g. payload ADGBECF with key 'Q'
			// (offset 1 + 2 = 3): times 2, remains 1, columns start at 0, 3 and 5, and the passes
			// yield ABC, DEF, G.
			int inSize = endOffSet - locate + 1;
			int decKey = getScrambleKey(key);
			// Must equal scramble's offset: the key holds the random part, and the square root is
			// recomputed from the payload size.
			int offSet = decKey + (int) System.Math.Sqrt(inSize);

			char[] res = new char[inSize];
			int h = 0, j = 0, l, k;
			int times = inSize / offSet;
			int remains = inSize % offSet;
			for ( h = 0,j = 0; j < inSize; h++)
			{
				l = h;
				k = 1;
				while (l < inSize && j < inSize )
				{
					res[j] = in_Renamed[l + locate];
					l += times;
					if ( k <= remains )
					    l++;
					j++;k++;
				}
			}
			return new string(res);
		} //unScramble

		/// <summary>
		/// Decodes a whole string whose last character is the trailer.
		/// </summary>
		protected internal virtual string unScramble(string in_Renamed)
		{
			return unScramble(in_Renamed, 0, in_Renamed.Length - 1);
		} //unScramble

		/// <summary>
		/// Writes the text as rows of offSet characters and emits it column by column, with a key
		/// char (random offset + 80) in front and '_' at the end. E.g. ABCDEFG with offset 1:
		/// (int)sqrt 7 is 2, offSet is 3, columns are ADG, BE, CF, giving QADGBECF_.
		/// </summary>
		protected internal static string scramble(string in_Renamed)
		{
			int     j = 0;
			char    target;
			int     in_RenamedLength = in_Renamed.Length;
			int     randomValue;
			int     offSet;

			randomValue = randomScramble(in_RenamedLength);
			offSet = (int)System.Math.Sqrt(in_RenamedLength) + randomValue;
			System.Text.StringBuilder scrambled = new System.Text.StringBuilder(in_RenamedLength + 1);
			scrambled.Append((char) (randomValue + 80)) /* encode the function */;
			for ( int i = 0; i < offSet; i++) 
			{
				j = i;
				while (j < in_RenamedLength) 
				{
					target = in_Renamed[j];
					scrambled.Append(target);  
					j = j + offSet; 
				} 
			}
			scrambled.Append('_');
			return scrambled.ToString();
		} //scramble

		/// <summary>
		/// Skips leading whitespace, then one more char, the key, and returns the index just after
		/// the key.
		/// </summary>
		private static int locateScramble(string in_Renamed, int from)
		{
			int i = from;
			for(; i < in_Renamed.Length && char.IsWhiteSpace(in_Renamed[i]); i++);
			i = i + 1; //the one space that seperates the function number
			return i;
		} //locateScramble

		private static int getScrambleKey(char chKey)
		{
			return chKey - 80;		//Assuming in the range between [80 - 127]
		} //getScrambleKey

		/// <summary>
		/// Picks an offset in [minRandom, maxRandom), both bounds clamped to plus or minus half the
		/// square root of len; e.g. len 100 gives offsets -5 to 4 and column widths 5 to 14.
		/// </summary>
		private static int randomScramble(int len)
		{
			int     randomValue;    // the desired offset.
			double  sqrt = System.Math.Sqrt(len);

			int     minRandom  =  XML_MIN_RANDOM,
				maxRandom  =  XML_MAX_RANDOM;

			if (minRandom < (int)(-1 * sqrt / 2))  minRandom = (int) (-1 * sqrt / 2);
			if (maxRandom > (int) (sqrt / 2))  maxRandom = (int) (sqrt / 2);

			randomValue = (int) (Random.NextDouble() * (maxRandom - minRandom)) + minRandom;

			if (randomValue == XML_ILLEGAL_RANDOM ) randomValue ++;

			return randomValue;
		} //randomScramble

		/// <summary>
		/// Reverses char by char; null gives null.
		/// </summary>
		protected internal static string reverse(string in_Renamed)
		{
			if (in_Renamed == null) return null;
			int len = in_Renamed.Length;
			char[] newVal = new char[len];
			for (int i = len -1, j = 0; i >= 0; i--, j++)
			    newVal[j] = in_Renamed[i];
			return new string(newVal);
		} //reverse

		/// <summary>
		/// Right-pads with spaces up to len; a string already len or longer is returned unchanged,
		/// never cut. E.g. ab with 5 gives ab plus three spaces.
		/// </summary>
		protected internal virtual string padStr(string str, int len)
        {
			int pad;
		    System.Text.StringBuilder buff = null;
			pad = len - str.Length;
		    // add blanks to the right
		    if (pad > 0)
		    {
				if (paddingSpaces == null || paddingSpaces.Length < pad)
				{
					paddingSpaces = new char[pad];
					for (int i = 0; i < pad; i++)
					    paddingSpaces[i] = ' ';
				}
				buff = new System.Text.StringBuilder(str);
				buff.Append(paddingSpaces, 0, pad);
		        str = buff.ToString();
		    }
		    return str;
        } //padStr

		protected internal static string getEmptyValue(bool isBlob)
		{
			if(isBlob)
				return BlobType.getEmptyBlobPrefix('\0') + ";";
			else
				return "";
		} //getEmptyValue

		/// <summary>
		/// Converts a value copied from a cell of attribute srcAttr into one of destAttr, where 'V'
		/// and 'O' are the blob kinds: the blob prefix is removed, added or rewritten, and the
		/// content is moved between ANSI and Unicode as the two content flags require. A non-blob
		/// to non-blob copy is returned unchanged, and null gives null.
		/// </summary>
		protected internal string copyAndCheckBlobPrefix(
				string source, char srcAttr, 
				bool srcContentUnicode, char destAttr, bool destContentUnicode, char resCellType)
		{
			string res;
			string newPrefix = null;
			bool srcIsBlob = ((srcAttr == 'V') || (srcAttr == 'O'));
			/*
			* destination is only one cell
			*/
			bool destIsBlob = ((destAttr == 'V') || (destAttr == 'O'));
			bool typesDontMatch = false;

			if(source == null)
				return null;
            
			// Must run before any conversion below, since both helpers read ansiEncoding.
			if (ansiEncoding == null)
				ansiEncoding = Environment.getEncoding();

			//No need to check source content encoding
			//as only one cell is the destination

			if(srcIsBlob && !destIsBlob)
			{
				// Blob to plain value: drop the prefix and convert ANSI content to Unicode.
				res = BlobType.removeBlobPrefix(source);
				if(!srcContentUnicode)
					res = ansiToUnicode(res);
			}
			else if(!srcIsBlob && destIsBlob)
			{
				// Plain value to blob: narrow to ANSI first when the destination holds ANSI, then
				// prepend the default prefix.
				if(!destContentUnicode)
					source = unicodeToAnsi(source);
				res = BlobType.addDefaultBlobPrefix(source);
			}
			else
			{
				// Both blobs: keep the text, but an 'O' to 'V' copy is checked against resCellType
				// and its prefix rebuilt for that type, and a 'V' to 'O' copy gets a prefix without
				// a cells' type; if the check fails, typesDontMatch is set and the source is
				// returned as is.
				res = source;
				if(srcAttr == 'O' && destAttr == 'V')
				{
					if (!VectorType.validateBlob(source, resCellType, clientManager))
						typesDontMatch = true;
					else
					    newPrefix = BlobType.modifyBlobPrefix(source, resCellType);
				}
				else if(srcAttr == 'V' && destAttr == 'O')
					newPrefix = BlobType.modifyBlobPrefix(source, '\0');

				// Unicode blob into ANSI blob: keep the prefix, the rebuilt one if any, and
				// convert only the content after it.
				if(!typesDontMatch && srcIsBlob && srcContentUnicode && destIsBlob && !destContentUnicode)
				{
					if(newPrefix == null)
						newPrefix = source.Substring(0, BlobType.blobPrefixLength(source));
					res = newPrefix + unicodeToAnsi(source.Substring(newPrefix.Length));
				}
				else if(!typesDontMatch)
				{
					// ANSI blob into Unicode blob: the same, converting the content the other way.
					if(srcIsBlob && !srcContentUnicode)
					{
						if(destIsBlob)
						{
							if(destContentUnicode)
							{
								if(newPrefix == null)
									newPrefix = source.Substring(0, BlobType.blobPrefixLength(source));
								res = newPrefix + ansiToUnicode(source.Substring(newPrefix.Length));
							}
						}
					}
				}
				// The same content encoding on both sides: only the rebuilt prefix, if any, changes.
				if(!typesDontMatch && newPrefix != null && srcContentUnicode == destContentUnicode)
					res = newPrefix + source.Substring(BlobType.blobPrefixLength(source));
			}
			return res;
		} //copyAndCheckBlobPrefix

		/// <summary>
		/// Replaces the occurrence-th match of token, counting from 1, with value_Renamed. Each
		/// search starts one token length past the last match, so overlapping matches are not
		/// counted. E.g. a?b?c with ?, 2 and X gives a?bXc. A null value or too few matches leave
		/// the string unchanged.
		/// </summary>
		internal static string replaceStringTokens(string userString, string token, int occurrence, string value_Renamed)
		{
			int indexOfToken = 0;
			int sizeOfToken = token.Length;
			string resultString = userString;

			if(value_Renamed != null)
			{
				/* change the desired occurrence of token */
				for(int  i = 0; (i < occurrence) && (indexOfToken != -1); i++)
				    indexOfToken = userString.IndexOf(token, indexOfToken+ ((i == 0 ? 0 : sizeOfToken)));

				if(indexOfToken != -1)
				    resultString = userString.Substring(0, indexOfToken) + value_Renamed + userString.Substring(indexOfToken + sizeOfToken, userString.Length - (indexOfToken + sizeOfToken));
			}

			return resultString;
		} //replaceStringTokens
		
        /// <summary>
        /// Splits on any single character of delim, not on delim as a whole; delimiters at the ends
        /// are trimmed and empty pieces dropped, so runs of delimiters act as one. E.g. ,a,,b, with
        /// a comma gives a and b.
        /// </summary>
        public static string[] tokenize(string source, string delim)
        {
			string[] a = null;
			char[] delimArray = delim.ToCharArray();
			source = source.TrimEnd(delimArray);
			source = source.TrimStart(delimArray);
			a = source.Split(delimArray);
			System.Collections.ArrayList strBuf = new System.Collections.ArrayList();
			for(int i = 0; i < a.Length; i ++)
			    {
				if(a[i] != "")
				    strBuf.Add(a[i]);
			    } //for                                      
			return (string[])strBuf.ToArray(("".GetType()));                                                                                                                                           
        } //tokenize

		/// <summary>
		/// This parses the tableCache all data to extract the table cache all  values for one application
		/// </summary>
		protected internal void loadTableCacheData(string data)
		{
			string extractedData = "";

			// The text is expected to start with XML_ISLAND_ENCRY_OPEN and contain
			// XML_ISLAND_ENCRY_CLOSE; only the part between them is kept.
			int closeIndex = data.IndexOf(ConstInterface.XML_ISLAND_ENCRY_CLOSE);

			extractedData = data.Substring(ConstInterface.XML_ISLAND_ENCRY_OPEN.Length, (closeIndex - ConstInterface.XML_ISLAND_ENCRY_OPEN.Length)); //extract the whole data
			// Order matters: the text backslash, backslash, n becomes backslash, n here, and the
			// second pass for scrambled data then turns it into a newline.
			extractedData = searchAndReplace (extractedData, fromRem, toRem); //always do do this 

			if (clientManager.isScrambled() && (extractedData.Length > 0))
			{
				extractedData = searchAndReplace(extractedData, from, to);//must do this for the unscramble to work...

				extractedData = unScramble (extractedData);
			}

			// Replaces the current text and position outright; an earlier state survives only if
			// it was pushed.
			setXMLdata(extractedData);
			setCurrIndex(0);
		} //loadTableCacheData
		
		/// <summary>
		/// This function extracts the task url value from the server response and sets the same 
		/// by loading the url into XMLIslandValues.TaskXML variable
		/// </summary>
		protected internal void evaluatedTaskURL (int id, Task callingTask, GUIManager guiManager)
		{
			string urlValue = null;
			System.Collections.ArrayList tokens = null;
			string extractedData = "";
			string elem = null;
			int winNum = (callingTask == null) ? 0 : callingTask.getWinNum();

			// Finds the end of the tag at currIndex; currIndex then moves just past the
			// MG_TAG_TASKURL name, and the first attribute value after it, tokens[1], is the URL.
			int closeIndex = getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, getCurrIndex());

			if ((closeIndex != -1) && (closeIndex < getXMLdata().Length))
			{
				elem = getXMLsubstring(closeIndex);

				add2CurrIndex(elem.IndexOf(ConstInterface.MG_TAG_TASKURL) + ConstInterface.MG_TAG_TASKURL.Length);

				tokens = XMLparser.getTokens(getXMLsubstring(closeIndex), ConstInterface.XML_ATTR_DELIM);

				urlValue = (string)tokens[1];
			}

			// Element [1] holds the island payload wrapped in the ENCRY markers, and element [0]
			// holds a list of reference values; without a calling task, the window number is 0.
			string[] XMLISLandValues = guiManager.getXMLIslandData(id, winNum, urlValue, true);

			int i = XMLISLandValues[1].IndexOf(ConstInterface.XML_ISLAND_ENCRY_CLOSE);
			extractedData = 
				XMLISLandValues[1].Substring(ConstInterface.XML_ISLAND_ENCRY_OPEN.Length, (i - ConstInterface.XML_ISLAND_ENCRY_OPEN.Length)); //extract the whole data

			// Same two-pass unescape and unscramble as loadTableCacheData.
			extractedData = searchAndReplace (extractedData, fromRem, toRem); //always do do this 

			if (clientManager.isScrambled() && (extractedData.Length > 0))
			{
				extractedData = searchAndReplace(extractedData, from, to);//must do this for the unscramble to work...
				extractedData = unScramble (extractedData);
			}

			// Each [: placeholder in the data is replaced, in order, by the next value of the
			// ';'-separated list; the search restarts from the beginning after each replacement.
			System.Collections.IEnumerator e = getReflist(XMLISLandValues[0], ';', true, -1);
			int j = extractedData.IndexOf("[:");
			if (j != -1)
			    e.Reset();
			while (j != -1)
			    {
				e.MoveNext();
				extractedData = extractedData.Substring(0, j) + e.Current + extractedData.Substring(j + 2);
				j = extractedData.IndexOf("[:");
			    }

			clientManager.writeQcToLog("the "+urlValue+" data is:------->");
			clientManager.writeQcToLog(extractedData);

			// Rebuilds the text with the task data in place of the element: prevData ends where
			// the tag began (currIndex minus the tag name and the one char before it), and
			// nextData starts after the second TAG_CLOSE from the tag, i.e. after its closing
			// part.
			string prevData = getXMLdata().Substring(0, getCurrIndex() - (ConstInterface.MG_TAG_TASKURL.Length + 1));
			string nextData = getXMLdata().Substring(getXMLdata().IndexOf(ConstInterface.TAG_CLOSE, closeIndex + 1) + 1);

			setXMLdata(prevData + extractedData + nextData);

			// currIndex now points at the start of the inserted data, so the next getNextTag reads
			// its first tag.
			setCurrIndex(getCurrIndex() - (ConstInterface.MG_TAG_TASKURL.Length + 1));
		} //evaluatedTaskURL
		
		/// <summary>
		/// max token can be specified if the request is from GROUP object 
		/// after that the encryrpted data
		/// from there on the data is leftover data and has to be 
		/// tokenized by the original delimiter 
		/// </summary>
		protected internal System.Collections.IEnumerator getReflist(string data, char delim, bool trunc, int maxTokens)
		{
			System.Text.StringBuilder token = new System.Text.StringBuilder();
			System.Collections.ArrayList v = new System.Collections.ArrayList();
			int tokenIndex = 0;

			// The first character of data is skipped. A backslash escapes the next char: with
			// trunc the backslash is dropped, otherwise it is kept unless it precedes delim. E.g.
			// #a;b\;c with ';' and trunc gives a and b;c.
			for (int i = 1; i < data.Length; i++) 
			{
				char c = data[i];
				if (c != '\\' && c != delim)
				    token.Append(c);
				else if (c == delim) 
				{
					v.Add(token.ToString());
					token = new System.Text.StringBuilder();

					tokenIndex++;
					// A maxTokens of -1 never matches, so all data is read; otherwise scanning
					// stops after that many delimiters, the rest of data is not returned, and an
					// empty final token is still added.
					if (tokenIndex == maxTokens) break;

				} 
				else if (c == '\\') 
				{
					if(!trunc && data[i+1] != delim) 
					    token.Append(data[i]);
					i++;
					token.Append(data[i]);
				} 
			}
			v.Add(token.ToString());

			return v.GetEnumerator ();
		} //getReflist
		
		/// <summary>
		/// this method converts a SOURCE java string to a DESTINATION ansi java string
		/// the destination string is a java string that supports the ansi encoding SOURCE_ENCODING
		/// </summary>
		private string unicodeToAnsi(string source)
		{
			try 
			{
				// The ANSI bytes are stored one per char, so a double-byte ANSI character becomes
				// two chars; any SystemException leaves source unchanged.
				byte[] value = unicodeEncoding.GetBytes(source);
				byte[] ansiVal = System.Text.Encoding.Convert(unicodeEncoding, ansiEncoding, value);
				char[] ansiChars = new char[ansiVal.Length];
				for (int i = 0; i < ansiVal.Length; i++)
					ansiChars[i] = (char)(ansiVal[i]);

				source = new string(ansiChars);
			} 
			catch(System.SystemException)
			{
			}
			return source;
		} //unicodeToAnsi

		/// <summary>
		/// this method converts a SOURCE  ansi java string to an unicode java string 
		/// the source string is a java string that supports the ansi encoding SOURCE_ENCODING
		/// </summary>
		private string ansiToUnicode(string source)
		{
			try 
			{
				// Each char is cut to its low byte, the inverse of unicodeToAnsi's
				// one-byte-per-char form, then decoded from ansiEncoding; on any SystemException
				// the input is returned unchanged.
				char[] chars = source.ToCharArray();
				byte[] rawValues = new byte[chars.Length];
				for (int i = 0; i < chars.Length; i++)
					rawValues[i] = (byte)(chars[i]);

				byte[] unicodeVal = System.Text.Encoding.Convert(ansiEncoding, unicodeEncoding, rawValues);

				char[] unicodeChars = new char[unicodeEncoding.GetCharCount(unicodeVal, 0, unicodeVal.Length)];
				unicodeEncoding.GetChars(unicodeVal, 0, unicodeVal.Length, unicodeChars, 0);

				source =  new string(unicodeChars);
			} 
			catch(System.SystemException)
			{
			}

			return source;
		} //ansiToUnicode
	} //XMLparser
} //browserClient
