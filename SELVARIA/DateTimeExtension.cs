using System;
using System.Globalization;


namespace SELVARIA
{
	public static class DateTimeExtension
	{
		/// <summary>
		/// Clamps a day to the month length, e.g. year "2023", month "02", day "31" gives "28";
		/// non-numeric input throws.
		/// </summary>
		public static string ValidateDaysInMonth (string eyy, string emm, string dd)
		{	
			int daysInMonth = DateTime.DaysInMonth(int.Parse (eyy), int.Parse(emm));
			dd = int.Parse(dd) > daysInMonth ? daysInMonth.ToString(CultureInfo.InvariantCulture) : dd;
			
			return dd;
		}
		
		public static bool TryParseExact (this string dts, string format, IFormatProvider fp, 
		                                  DateTimeStyles style, out DateTime dt)
		{
			return DateTime.TryParseExact(dts, format, fp, style, out dt);
		}
	}
}
