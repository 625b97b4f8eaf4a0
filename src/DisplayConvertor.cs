/*
 * Turns a value's internal form (mg) into the text a control shows (disp) through its picture and
 * back, and does the date and time arithmetic. Numbers, dates and times are kept as NUM_TYPE records:
 * a date is a day number (1 is 1 January of year 1, 0 is no date), a time the seconds since midnight
 * (milliseconds for the milliseconds functions); a logical is "1" or "0". 1000000000 marks a bad
 * date or time.
 */
using System;
using System.Text;

namespace browserClient
{
	internal class DisplayConvertor
	{
		internal const int INVALID = 1000000000;
		private readonly ClientManager clientManager;

		internal class DateBreakParams
		{
			internal int year, month, day, doy, dow;
		}

		internal class TimeBreakParams
		{
			internal int hour, minute, second;
		}

		protected internal DisplayConvertor(ClientManager clientManager)
		{
			this.clientManager = clientManager;
		}

		protected internal virtual String mg2disp(String mgVal, String range, PIC pic, int compIdx)
		{
			return mg2disp(mgVal, range, pic, false, compIdx);
		}

		/// <param name="isSelect">the text goes to a select's option, which shows it without padding</param>
		protected internal virtual String mg2disp(String mgVal, String range, PIC pic, bool isSelect, int compIdx)
		{
			if (pic == null)
				return mgVal;
			String str;
			switch (pic.getAttr())
			{
				case 'N':
					str = new NUM_TYPE(mgVal, clientManager).toDisplayValue(pic);
					break;
				case 'D':
					str = date_2_a(new NUM_TYPE(mgVal, clientManager).NUM_2_LONG(), pic, compIdx);
					break;
				case 'T':
					str = time_2_a(new NUM_TYPE(mgVal, clientManager).NUM_2_ULONG(), pic, false);
					break;
				case 'B':
					str = cut(logicals(range)[toBoolean(mgVal) ? 0 : 1], pic.getMaskLength()).PadRight(pic.getMaskLength());
					break;
				case 'O':
				case 'V':
					str = mgVal;
					break;
				default:
					str = alpha2disp(mgVal, pic);
					break;
			}
			return isSelect ? str.Trim() : str;
		}

		protected internal virtual String disp2mg(String dispVal, String range, PIC pic, int compIdx)
		{
			if (pic == null)
				return dispVal;
			NUM_TYPE num = new NUM_TYPE(clientManager);
			switch (pic.getAttr())
			{
				case 'N':
					return new NUM_TYPE(dispVal, pic, clientManager, compIdx).toXMLrecord();
				case 'D':
					num.NUM_4_LONG(valid(a_2_date(dispVal, pic, compIdx)));
					return num.toXMLrecord();
				case 'T':
					num.NUM_4_LONG(valid(a_2_time(dispVal, pic, false)));
					return num.toXMLrecord();
				case 'B':
					String str = dispVal.Trim();
					return str.Length > 0 && logicals(range)[0].Trim().StartsWith(str, StringComparison.OrdinalIgnoreCase) ? "1" : "0";
				case 'O':
				case 'V':
					return dispVal;
				default:
					return disp2alpha(dispVal, pic);
			}
		}

		private static int valid(int val)
		{
			return val >= INVALID ? 0 : val;
		}

		/// <summary>the texts of true and false: the range's first two entries, else True and False</summary>
		private static String[] logicals(String range)
		{
			String[] vals = range == null ? new String[0] : XMLparser.tokenize(range, ",");
			return vals.Length < 2 ? new String[]{"True", "False"} : vals;
		}

		private static String alpha2disp(String mgVal, PIC pic)
		{
			String mask = pic.getMask();
			StringBuilder str = new StringBuilder();
			int j = 0;
			for (int i = 0; i < mask.Length; i++)
				if (pic.isLiteral(i))
					str.Append(mask[i]);
				else
					str.Append(caseOf(mask[i], j < mgVal.Length ? mgVal[j++] : ' '));
			return str.ToString();
		}

		private static String disp2alpha(String dispVal, PIC pic)
		{
			String mask = pic.getMask();
			StringBuilder str = new StringBuilder();
			for (int i = 0; i < mask.Length && i < dispVal.Length; i++)
				if (!pic.isLiteral(i))
					str.Append(caseOf(mask[i], dispVal[i]));
			return str.ToString();
		}

		private static char caseOf(char pos, char c)
		{
			return pos == 'U' ? Char.ToUpper(c) : pos == 'L' ? Char.ToLower(c) : c;
		}

		protected internal static bool toBoolean(Object val)
		{
			return "1".Equals(val);
		}

		/* ====================================== dates ====================================== */

		protected internal virtual DateBreakParams getNewDateBreakParams()
		{
			return new DateBreakParams();
		}

		protected internal virtual TimeBreakParams getNewTimeBreakParams()
		{
			return new TimeBreakParams();
		}

		/// <summary>today's day number</summary>
		protected internal virtual int date_magic()
		{
			return (DateTime.Today - DateTime.MinValue).Days + 1;
		}

		protected internal virtual int time_magic()
		{
			return (int)DateTime.Now.TimeOfDay.TotalSeconds;
		}

		protected internal virtual int mtime_magic()
		{
			return (int)DateTime.Now.TimeOfDay.TotalMilliseconds;
		}

		/// <summary>
		/// Breaks a day number into its parts; in the Buddhist date mode the year counts from the
		/// Buddhist era unless ignoreDateMode. Day number 0 (no date) breaks into zeros.
		/// </summary>
		protected internal virtual void date_break_datemode(DateBreakParams p, int date, bool ignoreDateMode, int compIdx)
		{
			if (date <= 0 || date > (DateTime.MaxValue - DateTime.MinValue).Days + 1)
			{
				p.year = p.month = p.day = p.doy = p.dow = 0;
				return;
			}
			DateTime dt = DateTime.MinValue.AddDays(date - 1);
			p.year = dt.Year;
			if (!ignoreDateMode && clientManager.getEnvironment().getDateMode(compIdx) == 'B')
				p.year += 543;
			p.month = dt.Month;
			p.day = dt.Day;
			p.doy = dt.DayOfYear;
			p.dow = (int)dt.DayOfWeek + 1;
		}

		/// <summary>
		/// The day number of a date, or 1000000000 when there is no such date. With doy the day counts
		/// from the start of the year and month and day are not read; buddhist tells that the year
		/// counts from the Buddhist era.
		/// </summary>
		protected internal virtual int date_4_calender(int year, int month, int day, int doy, bool buddhist)
		{
			if (buddhist)
				year -= 543;
			if (year < 1 || year > 9999)
				return INVALID;
			if (doy > 0)
				return doy > (DateTime.IsLeapYear(year) ? 366 : 365) ? INVALID : (new DateTime(year, 1, 1) - DateTime.MinValue).Days + doy;
			if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
				return INVALID;
			return (new DateTime(year, month, day) - DateTime.MinValue).Days + 1;
		}

		/// <summary>a date as text by a date picture, cut to len chars</summary>
		protected internal virtual String to_a(String outVal, int len, int date, String format, int compIdx)
		{
			return cut(date_2_a(date, new PIC(format, 'D', clientManager, compIdx), compIdx), len);
		}

		private String date_2_a(int date, PIC pic, int compIdx)
		{
			DateBreakParams p = getNewDateBreakParams();
			date_break_datemode(p, date, false, compIdx);
			StringBuilder str = new StringBuilder();
			String mask = pic.getMask();
			for (int i = 0, n; i < mask.Length; i += n)
			{
				n = run(mask, i);
				switch (mask[i])
				{
					case 'D':
						str.Append(digits(n == 3 ? p.doy : p.day, n));
						break;
					case 'M':
						str.Append(n > 2 ? name(clientManager.getLocalMonths(), p.month, n) : digits(p.month, n));
						break;
					case 'Y':
						str.Append(digits(p.year, n));
						break;
					case 'W':
						str.Append(n > 1 ? name(clientManager.getLocalDays(), p.dow, n) : digits(p.dow, n));
						break;
					default:
						str.Append(mask, i, n);
						break;
				}
			}
			return pic.isTrim() ? str.ToString().Trim() : str.ToString();
		}

		/// <summary>the day number that a text shows by a date picture, or 1000000000</summary>
		protected internal virtual int a_2_date(String str, String format, int compIdx)
		{
			return a_2_date(str, new PIC(format, 'D', clientManager, compIdx), compIdx);
		}

		private int a_2_date(String str, PIC pic, int compIdx)
		{
			int year = 0, month = 0, day = 0, doy = 0, yearLen = 0;
			String mask = pic.getMask();
			int pos = 0;
			for (int i = 0, n; i < mask.Length; i += n)
			{
				n = run(mask, i);
				switch (mask[i])
				{
					case 'D':
						if (n == 3)
							doy = readNum(str, ref pos, n);
						else
							day = readNum(str, ref pos, n);
						break;
					case 'M':
						month = n > 2 ? readName(str, ref pos, clientManager.getLocalMonths()) : readNum(str, ref pos, n);
						break;
					case 'Y':
						int start = pos;
						year = readNum(str, ref pos, n);
						yearLen = pos - start;
						break;
					case 'W':
						if (n > 1)
							readName(str, ref pos, clientManager.getLocalDays());
						else
							readNum(str, ref pos, n);
						break;
					default:
						skipLiteral(str, ref pos, n);
						break;
				}
			}
			if (year == 0 && month == 0 && day == 0 && doy == 0)
				return 0;
			bool buddhist = clientManager.getEnvironment().getDateMode(compIdx) == 'B';
			if (yearLen > 0 && yearLen <= 2 && !buddhist)
			{
				int century = clientManager.getEnvironment().getCentury(compIdx);
				year += century / 100 * 100;
				if (year < century)
					year += 100;
			}
			return date_4_calender(year, month, day, doy, buddhist);
		}

		/* ====================================== times ====================================== */

		protected internal static void time_break(TimeBreakParams p, int time)
		{
			p.hour = time / 3600;
			p.minute = time / 60 % 60;
			p.second = time % 60;
		}

		/// <summary>a time as text by a time picture, cut to len chars</summary>
		protected internal virtual String time_2_a(String outVal, int len, int time, String format, int compIdx, bool milliSeconds)
		{
			return cut(time_2_a(time, new PIC(format, 'T', clientManager, compIdx), milliSeconds), len);
		}

		private String time_2_a(int time, PIC pic, bool milliSeconds)
		{
			TimeBreakParams p = getNewTimeBreakParams();
			time_break(p, milliSeconds ? time / 1000 : time);
			StringBuilder str = new StringBuilder();
			String mask = pic.getMask();
			for (int i = 0, n; i < mask.Length; i += n)
			{
				n = run(mask, i);
				switch (mask[i])
				{
					case 'H':
						str.Append(digits(p.hour, n));
						break;
					case 'M':
						str.Append(digits(p.minute, n));
						break;
					case 'S':
						str.Append(digits(p.second, n));
						break;
					case 'm':
						str.Append(digits(milliSeconds ? time % 1000 : 0, n));
						break;
					default:
						str.Append(mask, i, n);
						break;
				}
			}
			return str.ToString();
		}

		/// <summary>the time that a text shows by a time picture (in milliseconds if milliSeconds), or 1000000000</summary>
		protected internal virtual int a_2_time(String str, PIC pic, bool milliSeconds)
		{
			int hour = 0, minute = 0, second = 0, milli = 0;
			String mask = pic.getMask();
			int pos = 0;
			for (int i = 0, n; i < mask.Length; i += n)
			{
				n = run(mask, i);
				switch (mask[i])
				{
					case 'H':
						hour = readNum(str, ref pos, n);
						break;
					case 'M':
						minute = readNum(str, ref pos, n);
						break;
					case 'S':
						second = readNum(str, ref pos, n);
						break;
					case 'm':
						milli = readNum(str, ref pos, n);
						break;
					default:
						skipLiteral(str, ref pos, n);
						break;
				}
			}
			if (minute > 59 || second > 59)
				return INVALID;
			int time = (hour * 60 + minute) * 60 + second;
			return milliSeconds ? time * 1000 + milli : time;
		}

		/* ============================ reading and writing the parts ============================ */

		private static int run(String mask, int i)
		{
			int n = 1;
			while (i + n < mask.Length && mask[i + n] == mask[i])
				n++;
			return n;
		}

		private static String cut(String str, int len)
		{
			return str.Length > len ? str.Substring(0, len) : str;
		}

		/// <summary>the last len digits of a number, with leading zeros</summary>
		private static String digits(int num, int len)
		{
			String str = num.ToString().PadLeft(len, '0');
			return str.Substring(str.Length - len);
		}

		private static String name(String[] names, int idx, int len)
		{
			return cut(idx >= 0 && idx < names.Length && names[idx] != null ? names[idx].Trim() : "", len).PadRight(len);
		}

		/// <summary>reads up to len digits after any blanks; a part the user left out reads 0</summary>
		private static int readNum(String str, ref int pos, int len)
		{
			int num = 0;
			while (pos < str.Length && str[pos] == ' ')
				pos++;
			for (int i = 0; i < len && pos < str.Length && Char.IsDigit(str[pos]); i++)
				num = num * 10 + (str[pos++] - '0');
			return num;
		}

		/// <summary>reads a word and gives the index of the first name it begins, or 0</summary>
		private static int readName(String str, ref int pos, String[] names)
		{
			while (pos < str.Length && str[pos] == ' ')
				pos++;
			int start = pos;
			while (pos < str.Length && Char.IsLetter(str[pos]))
				pos++;
			String word = str.Substring(start, pos - start);
			for (int i = 1; word.Length > 0 && i < names.Length; i++)
				if (names[i] != null && names[i].Trim().StartsWith(word, StringComparison.CurrentCultureIgnoreCase))
					return i;
			return 0;
		}

		/// <summary>skips the literal chars of the picture where the text has them (and no digit)</summary>
		private static void skipLiteral(String str, ref int pos, int len)
		{
			for (int i = 0; i < len && pos < str.Length && !Char.IsDigit(str[pos]); i++)
				pos++;
		}
	}
}
