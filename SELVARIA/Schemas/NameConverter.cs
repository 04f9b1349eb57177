/*
 * Splits a full name into first, middle and last parts. Default cuts the text at ',', '$' or '@'
 * and passes the pieces, plus the original text, to three independent pickers. Three or more
 * pieces read as last, first, middle. Two pieces read as last, then space-separated first and
 * middle. Fewer pieces fall back to space-separated first, middle and last words, with a trailing
 * suffix removed for middle and last.
 */
using System.Text.RegularExpressions;
using System;

namespace SELVARIA.Schemas
{
    internal static class NameConverter
    {
        /// <summary>
        /// The pattern is anchored at the end, so a suffix is replaced only when it is the last word
        /// (or the whole string), as in "JOHN DOE JR".
        /// </summary>
        const string suffixPattern = @"(^|\s)(?<suffix>JR|SR|JR\.|SR\.|III|II|IV|MD|PHD|PH\.D|M\.D\.|4TH|2ND|3RD|1ST|4TH|IV|5TH|6TH|7TH|VIII|VII|8TH|VI|9TH)$";

        public static FullName Default(string fullName)
        {
            var arrNames = fullName.Split(new char[] { ',', '$', '@' }, StringSplitOptions.RemoveEmptyEntries);

            var fn = FirstName(arrNames, fullName);
            var mn = MiddleName(arrNames, fullName);
            var ls = LastName(arrNames, fullName);

            return new FullName { FirstName = fn, MiddleName = mn, LastName = ls };
        }

        private static string FirstName(string[] name, string fullName)
        {
            if (name.Length > 2)
                return name[1];

            if (name.Length > 1)
            {
                // Only the first word of the second piece is used, so "DOE,JOHN PAUL" gives
                // "JOHN".
                name = name[1].Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                return name.Length > 0 ? name[0] : string.Empty;
            }

            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            name = fullName.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            return name.Length > 0 ? name[0] : string.Empty;
        }

        private static string MiddleName(string[] name, string fullName)
        {
            if (name.Length > 2)
                return name[2];

            if (name.Length > 1)
            {
                // A limit of 2 keeps everything after the first word together, so "DOE,JOHN PAUL
                // LEE" gives the middle name "PAUL LEE".
                name = name[1].Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                return name.Length > 1 ? name[name.Length - 1] : string.Empty;
            }

            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            // "JOHN PAUL DOE JR" loses "JR" and gives "PAUL"; with only two words there is no
            // middle name.
            name = RemoveSuffix(fullName).Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (name.Length <= 2)
                return string.Empty;

            return name[1];
        }

        private static string LastName(string[] name, string fullName)
        {
            if (name.Length > 1)
                return name[0];

            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            // With a limit of 3, the third slot absorbs the remaining words, so "JOHN VAN DER
            // BERG" gives the last name "DER BERG".
            name = RemoveSuffix(fullName).Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (name.Length > 2)
                return name[2];

            if (name.Length <= 1)
                return string.Empty;

            return name[1];
        }

        internal static string RemoveSuffix(string name)
        {
            // Only the final word can match, so "DOE JR III" keeps "JR". The space left behind is
            // why callers trim afterward.
            name = Regex.Replace(name, suffixPattern, " ", RegexOptions.IgnoreCase);
            return name;
        }
    }
}
