/*
 * Provides the base for the MRZ parsers: field-name keys, a per-instance dictionary that each
 * parser fills and passes to its result, and a splitter that turns scanned text into lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MRZ
{
    internal static class MrzFields
    {
        public static string DocumentType = "DocumentType";
        public static string CountryCode = "CountryCode";
        public static string DocumentNumber = "LicenseNumber";
        public static string DateOfBirth = "DateOfBirth";
        public static string Gender = "Gender";
        public static string ExpirationDate = "ExpirationDate";
        public static string Nationality = "Nationality";
        public static string LastName = "LastName";
        public static string FirstName = "FirstName";
        public static string MiddleName = "MiddleName";
        public static string JC = "JC";
    }
    internal abstract class MRBase : IParser
    {
        /// <summary>
        /// Never cleared, so each instance serves one Parse; a repeated key makes Add throw.
        /// </summary>
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();
        public abstract ParserResult Parse(string normalizedText,
                                           string scannedText);

        protected static string[] SplitTracks(string text)
        {
            // Splits at CRLF, double LF, CR or LF, then drops pieces of one character and blank
            // ones; "AB\n\nCD\n" gives ["AB","CD"].
            return Regex.Split(text, "\r\n|\n\n|\r|\n").Where(s => s.Length > 1).Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", "").Trim())).ToArray();
        }

        protected static void Error(int indent, Exception ex)
        {
            Debug.IndentLevel = indent;
        }
    }
}
