/*
 * Parses a BOF/EOF-framed record whose fields are separated by "!!" into names, birth date,
 * height, weight, eye and hair colour, city and licence number. Parse runs a chain of steps
 * starting at NameAndDateOfBirth. Each step matches its fields in the remaining text, adds them to
 * _fields and returns the next step bound to the rest, or returns null on a failed match.
 * CityAndLicenseNumber moves on to End even when it does not match, and End stops the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.CountrySpecial.MEX
{
    [CountrySpecialParser("Mexico",
        Priority = 1,
        Guid = "{8A54A4F3-A2DD-439F-9E9E-A0E1977C3515}",
        CountryCode = "MEX"
         )]
    internal class Matricula_2 : IParser
    {
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();

        protected delegate FuncT FuncT(string text);

        protected class Result
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public bool Success { get; set; }
        }

        /// <summary>
        /// Rules are tried in order: first a split into first and middle names, then a single word.
        /// </summary>
        private static readonly List<Func<string, Result>> _rules = new List<Func<string, Result>>()
            {
                FnMn,
                Fn
            };

        private static Result FnMn(string name)
        {
            // The first word is the first name and the rest the middle name, so "JUAN CARLOS MARIA"
            // gives first name "JUAN" and middle name "CARLOS MARIA".
            var match = Regex.Match(name, @"^(?<fn>\w+)\s+(?<mn>\w+(\s+\w+)*)$", RegexOptions.Compiled);
            if (match.Success)
            {
                return new Result()
                    {
                        FirstName = match.Groups["fn"].Value,
                        MiddleName = match.Groups["mn"].Value,
                        Success = true
                    };
            }

            return new Result() { Success = false };

        }

        private static Result Fn(string name)
        {
            // Takes the first word, so any name holding a word character succeeds here, leaving
            // MiddleName null.
            var match = Regex.Match(name, @"(?<fn>\w+)", RegexOptions.Compiled);
            if (match.Success)
            {
                return new Result()
                    {
                        FirstName = match.Groups["fn"].Value,
                        Success = true
                    };
            }

            return new Result() { Success = false };
        }


        private void SplitFirstName(string name)
        {
            // The query is lazy, so the foreach runs the rules in order and stops at the first
            // success, and Fn is tried only when FnMn fails. Trailing spaces, which the fn group
            // can carry, break FnMn's anchors, and Fn then keeps just the first word.
            var results = (from fn in _rules
                          let result = fn(name)
                          where result.Success
                          select result);

            foreach (var result in results)
            {
                   _fields.Add(AamvaFields.FirstName, result.FirstName);
                    // Fn leaves MiddleName null, so an empty string is stored instead.
                    _fields.Add(AamvaFields.MiddleName, result.MiddleName ?? String.Empty);

                    return;
            }
        }


        private FuncT NameAndDateOfBirth(string text)
        {
            // BOF can appear anywhere, but the record must end in "!!EOF" on one line, and the
            // greedy text group keeps everything between the birth date and that final "!!EOF".
            var data = Regex.Match(text,
                    @"BOF!!(?<ln1>[A-Z][\w\s]+)!!(?<ln2>[A-Z][\w\s]+)!!(?<fn>[A-Z][\w\s]+)!!(?<mm>\d{1,2})/(?<dd>\d{1,2})/(?<yyyy>\d{4})!!(?<text>.*)!!EOF$");

            if (!data.Success)
                return null;

            var last1 = data.Groups["ln1"].Value;
            var last2 = data.Groups["ln2"].Value;
            var last = last1 + " " + last2;

            _fields.Add(AamvaFields.LastName, last);

            var firstname = data.Groups["fn"].Value;
            
            SplitFirstName(firstname);

            var dd = Format(data.Groups["dd"].Value);
            var mm = Format(data.Groups["mm"].Value);
            var yyyy = data.Groups["yyyy"].Value;

            // Month comes before day here, so "3/15/1985" becomes "19850315".
            _fields.Add(AamvaFields.Birthdate, yyyy + mm + dd);

            var nextLine = data.Groups["text"].Value;
            return _ => HeightAndWeight(nextLine);
        }

        private FuncT HeightAndWeight(string text)
        {
            // The field ahead of the height is matched but not stored.
            var data = Regex.Match(text,
                @"(?<unknown>[\w\d]*)!!(?<height>[\d\.]+)!!(?<weight>[\d\.]+)!!(?<text>.*)");

            if (!data.Success)
                return null;

            // Dots are removed from the height, so "1.70" is stored as "170", while the weight is
            // kept as written.
            _fields.Add(AamvaFields.HeightCM, data.Groups["height"].Value.Replace(".", ""));
            _fields.Add(AamvaFields.WeightKG, data.Groups["weight"].Value);

            var nextLine = data.Groups["text"].Value;
            return _ => EyesAndHair(nextLine);
        }

        private FuncT EyesAndHair(string text)
        {
            // Skin and body fields are matched only to reach the rest of the text and are not
            // stored.
            var data = Regex.Match(text,
                    @"(?<eyes>[\w\s]+)!!(?<hair>[\w\s#]+)!!(?<skin>[\w\s]+)!!(?<body>[\w\s]+)!!(?<text>.*)");

            if (!data.Success)
                return null;

            var hair = GetHairColor(data.Groups["hair"].Value);

            _fields.Add(AamvaFields.HairColor, hair);
            _fields.Add(AamvaFields.EyeColor, data.Groups["eyes"].Value);

            var nextLine = data.Groups["text"].Value;
            return _ => CityAndLicenseNumber(nextLine);
        }

        private string GetHairColor(string value)
        {
            // Keeps the last non-empty part after '#', so "A#B" gives "B", and a value of only '#'
            // gives null.
            return value.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        }

        private FuncT CityAndLicenseNumber(string text)
        {
            var data = Regex.Match(text,
                    @"(?<city>[\w\s]+)!!(?<lic>[\w\s#]+)!!(?<text>.*)");

            if (data.Success)
            {
                _fields.Add(AamvaFields.MailingCity, data.Groups["city"].Value);
                _fields.Add(AamvaFields.LicenseNumber, data.Groups["lic"].Value);
            }

            // The chain goes on to End whether or not city and licence matched, so a record
            // missing them still gets its country fields.
            return _ => End(String.Empty);
        }

        private string Format(string d)
        {
            if (d.Length != 2)
                return "0" + d;

            return d;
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
                FuncT fn = NameAndDateOfBirth;

                while (fn != null)
                {
                    // Steps after the first ignore this argument, since each returned lambda
                    // discards it.
                    fn = fn(scannedText);
                }

                // NameAndDateOfBirth alone adds four fields, because Fn always matches the
                // first-name group, so this rejects only text whose first step failed.
                if (_fields.Count <= 3)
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
