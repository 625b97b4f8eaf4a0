/*
 * Name tables of the date pictures: months 1-12 and days of the week 1-7 (Sunday first), each
 * name padded to ten characters like the message table's entries; entry 0 is blank.
 */
using System;
namespace browserClient
{
	internal class PICInterface
	{
		protected internal static readonly String[] date_month_str = new String[]{"          ", "January   ", "February  ", "March     ", "April     ", "May       ", "June      ", "July      ", "August    ", "September ", "October   ", "November  ", "December  "};
		
		protected internal static readonly String[] date_dow_str = new String[]{"          ", "Sunday    ", "Monday    ", "Tuesday   ", "Wednesday ", "Thursday  ", "Friday    ", "Saturday  "};
	}
}
