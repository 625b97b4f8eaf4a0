/*
 * The Japanese eras: date_jpn_year_ofs gives the year of a date within its era.
 */
using System;

namespace browserClient
{
	internal class UtilDateJpn
	{
		/// <summary> the first day (year, month, day) of each era, oldest first</summary>
		private static readonly int[,] ERA_START = {{1868, 9, 8}, {1912, 7, 30}, {1926, 12, 25}, {1989, 1, 8}, {2019, 5, 1}};

		internal UtilDateJpn(ClientManager clientManager)
		{
		}

		/// <summary> the year within its era of the day doy of year; before the first era, the year itself</summary>
		internal int date_jpn_year_ofs(int year, int doy)
		{
			for (int i = ERA_START.GetLength(0) - 1; i >= 0; i--)
			{
				int startYear = ERA_START[i, 0];
				if (year > startYear || (year == startYear && doy >= new DateTime(startYear, ERA_START[i, 1], ERA_START[i, 2]).DayOfYear))
					return year - startYear + 1;
			}
			return year;
		}
	}
}
