/*
 * Parses one pipe-separated line into names, birth and expiry dates and a licence number through a
 * chain of steps. Each step matches its piece with a regex, adds it to _fields and returns the
 * next step bound to the remaining text, or returns null on a failed match. Parse runs the chain
 * from SkipBinData until a step returns null, which End does after adding the fixed country
 * fields. Fields stored before a failure are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.CountrySpecial.GTM
{
    [CountrySpecialParser("Guatemala",
        Priority = 1,
        Guid = "{7F5356D8-0AEB-40FA-AD73-9916337A21B1}",
        CountryCode = "GTM"
         )]
    internal class GTM_1 : IParser
    {
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();

        protected delegate FuncT FuncT(string text);

        /// <summary>
        /// Skips a leading token of capitals or digits and a one-letter token without storing them.
        /// The pattern is anchored at both ends and `.` stops at a newline, so text with an inner
        /// line break fails here.
        /// </summary>
        private FuncT SkipBinData(string text)
        {
            var data = Regex.Match(text,
                    @"^[A-Z\d]+\|[A-Z]\|(?<text>.*)$");

            if (!data.Success)
                return null;

            var nextLine = data.Groups["text"].Value;

            // The lambda ignores its argument, so only the remainder captured here is parsed next,
            // not the text that Parse passes in.
            return _ => FirstName(nextLine);
        }

        private FuncT LicenseNumber(string text)
        {
            var data = Regex.Match(text,
                    @"^(?<lic>\d+)\|(?<text>.*)$");

            if (!data.Success)
                return null;

            var lic = data.Groups["lic"].Value;

            var nextLine = data.Groups["text"].Value;

            _fields.Add(AamvaFields.LicenseNumber, lic);

            return _ => End(nextLine);
        }

        private FuncT ExpDate(string text)
        {
            var data = Regex.Match(text,
                    @"^(?<dd>\d{1,2})/(?<mm>\d{1,2})/(?<yyyy>\d{4})\|(?<text>.*)$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mm = Format(data.Groups["mm"].Value);
            var yyyy = data.Groups["yyyy"].Value;

            _fields.Add(AamvaFields.ExpirationDate, yyyy + mm + dd);

            var nextLine = data.Groups["text"].Value;

            return _ => LicenseNumber(nextLine);
        }

        private FuncT FirstName(string text)
        {
            var data = Regex.Match(text,
                    @"(?<fn>[\p{L}\?\s]+)\|(?<text>.*)$");

            if (!data.Success)
                return null;

            var fn = data.Groups["fn"].Value;

            _fields.Add(AamvaFields.FirstName, fn);

            var nextLine = data.Groups["text"].Value;

            return _ => MiddleName(nextLine);
        }

        private FuncT MiddleName(string text)
        {
            var data = Regex.Match(text,
                    @"(?<mn>[\p{L}\?\s]*)\|(?<text>.*)$");

            if (!data.Success)
                return null;

            var mn = data.Groups["mn"].Value;

            // An empty middle name, or NULL in any case, is stored as an empty string.
            mn = Regex.Replace(mn, @"null", "", RegexOptions.IgnoreCase);

            _fields.Add(AamvaFields.MiddleName, mn);

            var nextLine = data.Groups["text"].Value;

            return _ => LastName(nextLine);
        }

        private FuncT LastName(string text)
        {
            // The last name greedily takes letters, '?', spaces and pipes, so for
            // "AB|CD|5/3/1980|..." it is "AB|CD|" and the rest starts at the date.
            var data = Regex.Match(text,
                    @"^(?<ln>[\p{L}\|\?\s]+)(?<text>\d{2}/\d{2}/\d{4}|.*)$",
                    RegexOptions.IgnoreCase);

            if (!data.Success)
                return null;

            var ln = data.Groups["ln"].Value;
            // Pipes become spaces and the trailing one is trimmed off, giving "AB CD".
            ln = ln.Replace("|", " ").Trim();

            _fields.Add(AamvaFields.LastName, ln);

            var nextLine = data.Groups["text"].Value;

            return _ => DateOfBirth(nextLine);
        }

        private FuncT DateOfBirth(string text)
        {
            var data = Regex.Match(text,
                    @"^(?<dd>\d{1,2})/(?<mm>\d{1,2})/(?<yyyy>\d{4})\|(?<text>.*)$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mm = Format(data.Groups["mm"].Value);
            var yyyy = data.Groups["yyyy"].Value;

            // Day and month come first and are stored as yyyyMMdd after Format pads each to two
            // digits, so "5/3/1980" becomes "19800305".
            _fields.Add(AamvaFields.Birthdate, yyyy + mm + dd);

            var nextLine = data.Groups["text"].Value;

            return _ => ExpDate(nextLine);
        }

        private string Format(string d)
        {
            if (d.Length != 2)
                return "0" + d;

            return d;
        }

        private FuncT End(string text)
        {
            _fields.Add(AamvaFields.Country, "Guatemala");
            _fields.Add(AamvaFields.CountryCode, "GTM");
            _fields.Add("DTYPE", "DL");

            return null;
        }


        public ParserResult Parse(string normalizedText, string scannedText)
        {
            try
            {
                FuncT fn = SkipBinData;

                while (fn != null)
                {
                    fn = fn(scannedText);
                }

                // If the chain stopped at the birth date, only the first, middle and last names
                // were stored, so this rejects those runs.
                if( _fields.Count <= 3)
                    return null;

                return new ParserResult(
                    new IdentityCardPresenter(_fields),
                    _fields.Keys.ToArray(),
                    new string[0]);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
