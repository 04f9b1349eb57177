/*
 * Extracts name, birth date, office city and document number from Mexican consular card text by
 * running a chain of step functions over the scanned text. Each step adds to _fields and returns
 * the next step, and the loop in Parse stops when a step returns null. Name splitting tries three
 * regex rules in a fixed order and keeps the first that matches. Any exception, including a
 * duplicate key, makes Parse return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.CountrySpecial.MEX
{
    /// <summary>
    /// Mexico consular identity card (Matricula).
    /// </summary>
    [CountrySpecialParser("Mexico", Priority = 1, Guid = "{D8116F01-B3D2-463A-B5E1-85EED5B12502}",
        CountryCode = "MEX")]
    class Matricula_1 : IParser
    {
        #region support methods

        /// <summary>
        /// Finds a word, a joining article such as DE LA or DEL, and the next word, and treats the
        /// word before the article as the start of the last name. For A B DE LA C D the match is B
        /// DE LA C and the split leaves A and D. That gives last name B DE LA C D, first name A and
        /// an empty middle name. Any words after the first two in the part before the match are
        /// added to the front of the last name.
        /// </summary>
        private static Result WithArticle(string name)
        {
            Match m = Regex.Match(name, @"(?<ln>\w+\s+(DE\sLAS|DE\sLA|DE|DES|LAS|DEL|DA)\s+\w+)",
                RegexOptions.IgnoreCase | RegexOptions.Compiled
            );

            if (!m.Success)
            {
                return new Result {Success = false};
            }

            string lastname = m.Groups["ln"].Value;
            string pattern = lastname.Replace(" ", @"\s");

            string[] split = Regex.Split(name, pattern);
            if (split.Length > 1)
            {
                lastname = lastname + split[1];
            }

            string[] front = Regex.Split(split[0].TrimEnd(), @"\s");

            string firstname = front[0];
            string middlename = front.Length > 1 ? front[1] : string.Empty;

            if (front.Length > 2)
            {
                lastname = string.Join(" ", front, 2, front.Length - 2) + " " + lastname.Trim();
            }

            return new Result {FirstName = firstname, LastName = lastname, MiddleName = middlename, Success = true};
        }

        private static Result LnFnMn(string name)
        {
            // The greedy last-name group takes all but the final two words, so A B C D gives last
            // name A B, first name C and middle name D.
            Match m = Regex.Match(name, @"(?<ln>[\w\s]+)\s+(?<fn>\w+)\s+(?<mn>\w+)$", RegexOptions.Compiled);

            if (m.Success)
            {
                return new Result
                       {
                           FirstName = m.Groups["fn"].Value,
                           MiddleName = m.Groups["mn"].Value,
                           LastName = m.Groups["ln"].Value,
                           Success = true
                       };
            }

            return new Result {Success = false};
        }

        private static Result LnFn(string name)
        {
            // With no end anchor, the greedy group still leaves the final word as the first name,
            // so A B C gives last name A B and first name C. A single word does not match.
            Match m = Regex.Match(name, @"(?<ln>[\w\s]+)\s+(?<fn>\w+)", RegexOptions.Compiled);

            if (m.Success)
            {
                return new Result
                       {
                           FirstName = m.Groups["fn"].Value,
                           LastName = m.Groups["ln"].Value,
                           Success = true
                       };
            }

            return new Result {Success = false};
        }

        #endregion

        #region Rules

        /// <summary>
        /// Order matters: the article rule runs first, and LnFn is the fallback for two-word names.
        /// </summary>
        private static readonly List<Func<string, Result>> _rules = new List<Func<string, Result>>
                                                                    {
                                                                        WithArticle,
                                                                        LnFnMn,
                                                                        LnFn
                                                                    };

        protected class Result
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }

            public bool Success { get; set; }
        }

        #endregion

        /// <summary>
        /// Result means everything is parsed to this.
        /// </summary>
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();

        private void SplitName(string name)
        {
            // Select is lazy, so rules after the first success never run. If no rule matches, no
            // name parts are added.
            foreach (Result result in _rules.Select(fn => fn(name)).Where(result => result.Success))
            {
                _fields.Add(AamvaFields.LastName, result.LastName);
                _fields.Add(AamvaFields.FirstName, result.FirstName);
                _fields.Add(AamvaFields.MiddleName, result.MiddleName ?? string.Empty);
                return;
            }
        }

        /// <summary>
        /// A step takes the text and returns the next step, or null to stop.
        /// </summary>
        protected delegate FuncT FuncT(string text);

        private FuncT NameAndDateOfBirth(string text)
        {
            // The name is the shortest run from an upper-case letter up to the optional code
            // groups and the Fec Nac. marker. The date is month/day/year, so 3/7/1985 is stored as
            // 19850307. No match returns null and leaves _fields empty, so Parse returns null.
            Match m = Regex.Match(text,
                @"(?<name>[A-Z][\w\s]+?)(?<unknown>\w{4}\d{6}\w{6}\w{3})*@*\sFec\sNac\.\s(?<mm>\d{1,2})/(?<dd>\d{1,2})/(?<yyyy>\d{4})(?<text>.*)$");
            if (!m.Success)
            {
                return null;
            }

            string name = m.Groups["name"].Value;
            _fields.Add(AamvaFields.Name, name);

            SplitName(name);

            string d = Format(m.Groups["dd"].Value);
            string mth = Format(m.Groups["mm"].Value);
            string y = m.Groups["yyyy"].Value;
            _fields.Add(AamvaFields.Birthdate, y + mth + d);

            string placeOfReside = m.Groups["text"].Value;

            // The returned step ignores its input and returns CityAndLicenseNumber, so the loop
            // spends one iteration on it before the city search runs.
            return _ => CityAndLicenseNumber;
        }

        private FuncT CityAndLicenseNumber(string text)
        {
            Match m = Regex.Match(text, @"Ofna\s+(?<city>[\w\s]+)\sId\sDoc\s+(?<lic>\d+)");
            if (m.Success)
            {
                _fields.Add(AamvaFields.MailingCity, m.Groups["city"].Value);
                _fields.Add(AamvaFields.LicenseNumber, m.Groups["lic"].Value);
            }

            // Runs End whether or not the city and number were found. End returns null, which ends
            // the loop.
            return _ => End(string.Empty);
        }

        private string Format(string d)
        {
            return d.Length != 2 ? "0" + d : d;
        }

        private FuncT End(string text)
        {
            _fields.Add(AamvaFields.Country, "Mexico");
            _fields.Add("DTYPE", "ID");
            return null;
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            try
            {
                for (FuncT func = NameAndDateOfBirth; func != null; func = func(scannedText))
                {
                }

                // More than three fields means the name and date step matched, since End alone
                // adds only two.
                return _fields.Count > 3 ? new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), new string[0]) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
