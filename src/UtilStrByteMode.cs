/*
 * The string functions of byte mode: positions and lengths count the bytes of the chars in the
 * ANSI encoding, so a double-byte char (e.g. Japanese in its code page) counts as two. A char that
 * a byte range covers only in part is left out of it.
 */
using System;
using System.Globalization;
using System.Text;

namespace browserClient
{
	internal class UtilStrByteMode
	{
		protected internal virtual bool isLocaleDefLangJPN()
		{
			return CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja");
		}

		/// <summary> only the ASCII digits, whose value is the char minus '0'</summary>
		protected internal virtual bool isDigit(char c)
		{
			return c >= '0' && c <= '9';
		}

		protected internal virtual int lenB(String str)
		{
			return Environment.getEncoding().GetByteCount(str);
		}

		protected internal virtual String leftB(String str, int len)
		{
			return substrB(str, 0, len);
		}

		protected internal virtual String rightB(String str, int len)
		{
			len = Math.Min(Math.Max(len, 0), lenB(str));
			return substrB(str, lenB(str) - len, len);
		}

		/// <param name="start">the first byte, 0 based</param>
		protected internal virtual String midB(String str, int start, int len)
		{
			return substrB(str, start, len);
		}

		/// <summary> the byte position (1 based) of the first occurrence of subStr, 0 when none</summary>
		protected internal virtual int instrB(String str, String subStr)
		{
			int idx = (subStr.Length == 0 ? -1 : str.IndexOf(subStr, StringComparison.Ordinal));
			return (idx < 0 ? 0 : lenB(str.Substring(0, idx)) + 1);
		}

		/// <summary> inserts the first len bytes of insStr before the byte pos (1 based) of str</summary>
		protected internal virtual String insB(String str, String insStr, int pos, int len)
		{
			if (str == null || insStr == null)
				return null;
			pos = Math.Min(Math.Max(pos - 1, 0), lenB(str));
			String left = leftB(str, pos);
			return left + leftB(insStr, Math.Max(len, 0)) + str.Substring(left.Length);
		}

		/// <summary> deletes len bytes of str from the byte pos (1 based)</summary>
		protected internal virtual String delB(String str, int pos, int len)
		{
			if (str == null)
				return null;
			int strLen = lenB(str);
			pos = Math.Min(Math.Max(pos - 1, 0), strLen);
			len = Math.Min(len, strLen - pos);
			if (len <= 0)
				return str;
			return leftB(str, pos) + substrB(str, pos + len, strLen);
		}

		/// <summary> overwrites len bytes of str from the byte pos (1 based) with the first bytes of repStr</summary>
		protected internal virtual String repB(String str, String repStr, int pos, int len)
		{
			if (str == null || repStr == null)
				return null;
			int strLen = lenB(str);
			pos = Math.Max(pos, 1) - 1;
			len = Math.Min(Math.Min(len, lenB(repStr)), strLen - pos);
			if (len <= 0)
				return str;
			return leftB(str, pos) + leftB(repStr, len) + substrB(str, pos + len, strLen);
		}

		/// <summary> the chars of str that lie wholly within len bytes from the byte start (0 based)</summary>
		private String substrB(String str, int start, int len)
		{
			Encoding encoding = Environment.getEncoding();
			StringBuilder res = new StringBuilder();
			int pos = 0;
			for (int i = 0; i < str.Length; i++)
			{
				int charLen = encoding.GetByteCount(str.ToCharArray(i, 1));
				if (pos >= start && pos + charLen - start <= len)
					res.Append(str[i]);
				pos += charLen;
			}
			return res.ToString();
		}
	}
}
