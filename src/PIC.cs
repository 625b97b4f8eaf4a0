/*
 * A picture: how a value of one data type shows. A number ('N') reads [N]wholes[.decimals], N letting
 * it be negative. A date ('D') or time ('T') is a row of token runs (date: D day, DDD day of year,
 * M/MM month, MMM.. month name, Y year, W day of week, WW.. its name, T trims the text; time: H hours,
 * M minutes, S seconds, m milliseconds); any other char shows as it is. Other types are positions
 * (X any char, U upper case, L lower case, # digit, A letter; a count after one repeats it, a bare
 * count means that many X, \ makes the next char a literal, H marks a Hebrew picture).
 */
using System;
using System.Collections;
using System.Text;

namespace browserClient
{
	internal class PIC
	{
		private readonly String format;
		private readonly char attr;
		private bool hebrew;
		private bool negative;
		private int wholes;
		private int dec;
		private bool trim;
		private readonly StringBuilder mask = new StringBuilder();
		private readonly ArrayList literals = new ArrayList();

		protected internal PIC(String picStr, char attr, ClientManager clientManager, int compIdx)
		{
			format = picStr;
			this.attr = attr;
			switch (attr)
			{
				case 'N':
					parseNum();
					break;
				case 'D':
				case 'T':
					foreach (char c in format)
						if (attr == 'D' && c == 'T')
							trim = true;
						else
							mask.Append(c);
					break;
				default:
					parseMask();
					break;
			}
		}

		private void parseNum()
		{
			String[] parts = format.Split('.');
			negative = format.IndexOf('N') >= 0;
			wholes = digits(parts[0]);
			if (parts.Length > 1)
				dec = digits(parts[1]);
		}

		private static int digits(String str)
		{
			int num = 0;
			foreach (char c in str)
				if (Char.IsDigit(c))
					num = num * 10 + (c - '0');
			return num;
		}

		private void parseMask()
		{
			for (int i = 0; i < format.Length; i++)
			{
				char c = format[i];
				bool literal = false;
				if (c == 'H')
					continue;
				if (c == '\\' && i + 1 < format.Length)
				{
					c = format[++i];
					literal = true;
				}
				else if (Char.IsDigit(c))
				{
					c = 'X';
					i--;
				}
				else
					literal = "XUL#A".IndexOf(c) < 0;
				int count = -1;
				while (!literal && i + 1 < format.Length && Char.IsDigit(format[i + 1]))
					count = Math.Max(count, 0) * 10 + (format[++i] - '0');
				for (int j = 0; j < (count < 0 ? 1 : count); j++)
					addPos(c, literal);
			}
		}

		private void addPos(char c, bool literal)
		{
			mask.Append(c);
			literals.Add(literal);
		}

		protected internal virtual char getAttr()
		{
			return attr;
		}

		protected internal virtual String getFormat()
		{
			return format;
		}

		protected internal virtual int getMaskLength()
		{
			if (attr == 'N')
				return (negative ? 1 : 0) + wholes + (dec > 0 ? dec + 1 : 0);
			return mask.Length;
		}

		/// <summary>the length of the value itself: the mask less its literals</summary>
		protected internal virtual int getSize()
		{
			int size = getMaskLength();
			foreach (bool literal in literals)
				if (literal)
					size--;
			return size;
		}

		protected internal virtual bool isHebrew()
		{
			return hebrew;
		}

		protected internal virtual void setHebrew()
		{
			hebrew = true;
		}

		protected internal virtual bool isNegative()
		{
			return negative;
		}

		protected internal virtual int getWholes()
		{
			return wholes;
		}

		protected internal virtual int getDec()
		{
			return dec;
		}

		protected internal virtual bool isTrim()
		{
			return trim;
		}

		protected internal virtual String getMask()
		{
			return mask.ToString();
		}

		protected internal virtual bool isLiteral(int pos)
		{
			return (bool)literals[pos];
		}

		/// <summary>
		/// Builds a date or time picture that fits a value written without one: its runs of digits
		/// become the date's parts in the order of the date mode (or hours, minutes, seconds).
		/// </summary>
		protected internal static PIC buildPicture(char dataType, String val, int compIdx, ClientManager clientManager)
		{
			String order = "HMS";
			if (dataType == 'D')
				switch (clientManager.getEnvironment().getDateMode(compIdx))
				{
					case 'A':
						order = "MDY";
						break;
					case 'S':
						order = "YMD";
						break;
					default:
						order = "DMY";
						break;
				}
			StringBuilder picStr = new StringBuilder();
			int part = 0;
			for (int i = 0; i < val.Length; i++)
				if (!Char.IsDigit(val[i]))
					picStr.Append(val[i]);
				else if (part < order.Length)
				{
					picStr.Append(order[part]);
					if (i + 1 == val.Length || !Char.IsDigit(val[i + 1]))
						part++;
				}
			return new PIC(picStr.ToString(), dataType, clientManager, compIdx);
		}
	}
}
