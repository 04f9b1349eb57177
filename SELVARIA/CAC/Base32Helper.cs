using System;
using System.Linq;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Base32Helper static class.
    /// </summary>
    internal static class Base32Helper
    {
        /// <summary>
        /// Convert base32 string to base 10.
        /// </summary>
        /// <param name="encoderNumber">The encoder number.</param>
        /// <returns></returns>
        public static Double FromBase32(this String encoderNumber)
        {
            // Maps digits '0'-'9' to 0-9 and letters from 'A' to 10 and up; lower-case letters are
            // not handled separately.
            Func<char, double> fromChr =
                c =>
                {
                    var chr = Convert.ToInt32(c);
                    if (chr >= 65)
                    {
                        return chr - 55;
                    }
                    return chr - 48;
                };

            // The first character carries the highest power, e.g. "10" gives 1*32 + 0 = 32.
            var power = encoderNumber.Length - 1d;

            return encoderNumber.Aggregate(0D,
                                           (current, chr) => current + fromChr(chr) * Math.Pow(32d, power--));
        }

        /// <summary>
        /// Convert days to date.
        /// </summary>
        /// <param name="days">The days specific.</param>
        /// <returns></returns>
        public static DateTime DaysToDate(this double days)
        {
            var offset = TimeSpan.FromDays(days);
            // Day counts are measured from 1 January 1000.
            return new DateTime(1000, 1, 1) + offset;
        }
    }
}
