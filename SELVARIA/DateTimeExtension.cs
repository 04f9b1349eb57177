/*
 * Date helpers: one clamps a day string to the length of its month, and the other wraps
 * DateTime.TryParseExact as a string extension.
 */
using System;
using System.Globalization;


namespace SELVARIA
{
	public static class DateTimeExtension
	{
		public static string ValidateDaysInMonth (string year, string month, string day)
		{	
			int daysInMonth = DateTime.DaysInMonth(int.Parse (year), int.Parse(month));
			// Example: year "2023", month "02", day "30" gives "28". A day that is in range comes
			// back with its text unchanged.
			day = int.Parse(day) > daysInMonth ? daysInMonth.ToString(CultureInfo.InvariantCulture) : day;
			
			return day;
		}
		
		public static bool TryParseExact (this string dts, string format, IFormatProvider fp, 
		                                  DateTimeStyles style, out DateTime dt)
		{
			return DateTime.TryParseExact(dts, format, fp, style, out dt);
		}
	}
}
