/*
 * Parses a pipe-separated record by reading fixed token positions: last name at 0, given names at
 * 1, gender at 2, licence number at 4, birth date at 5 and issue date at 8. Each step reads the
 * first of the tokens it is given, stores a field and returns the next step over a skipped
 * sequence. A step returns null instead on a missing token or a failed date match. The country
 * fields are added only when the last token starts with "1234567890", and Parse returns null
 * without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.CountrySpecial.ZAF
{
    [CountrySpecialParser("Republic of South Africa",
        Priority = 1,
        Guid = "{F2CE5D6D-BF13-4432-8BF7-EC4E649BEAFD}",
        CountryCode = "ZAF"
        )]
    internal class ZAF_2D : IParser
    {
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();
        /// <summary>
        /// Maps upper-case month abbreviations to two-digit numbers for the date steps.
        /// </summary>
        protected static readonly Dictionary<string, string> _months = new Dictionary<string, string>()
            {
                {"JAN", "01"},
                {"FEB", "02"},
                {"MAR", "03"},
                {"APR", "04"},
                {"MAY", "05"},
                {"JUN", "06"},
                {"JUL", "07"},
                {"AUG", "08"},
                {"SEP", "09"},
                {"OCT", "10"},
                {"NOV", "11"},
                {"DEC", "12"}
            };

        protected delegate FuncT FuncT(IEnumerable<string> fields);

        private FuncT LicenseNumber(IEnumerable<string> fields)
        {
            var lic = fields.FirstOrDefault();
            if (lic == null)
                return null;

            _fields.Add(AamvaFields.LicenseNumber, lic);

            return _ => DOB(fields.Skip(1));
        }

        private FuncT DOB(IEnumerable<string> fields)
        {
            var value = fields.FirstOrDefault();
            if (value == null)
                return null;

            // Matches day, three-letter month and year, with optional spaces between, so "5 mar
            // 1980" becomes "19800305". A month not in _months throws KeyNotFoundException, which
            // Parse turns into null.
            var data = Regex.Match(value,
                    @"^(?<dd>\d{1,2})\s*(?<mmm>[A-Za-z]{3})\s*(?<yyyy>\d{4})$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mmm = data.Groups["mmm"].Value;
            var yyyy = data.Groups["yyyy"].Value;

            var mm = _months[mmm.ToUpperInvariant()];

            _fields.Add(AamvaFields.Birthdate, yyyy + mm + dd);

            // Skipping three from token 5 makes the issue date token 8, so tokens 6 and 7 are not
            // read.
            return _ => IssueDate(fields.Skip(3));
        }


        private FuncT IssueDate(IEnumerable<string> fields)
        {
            var value = fields.FirstOrDefault();
            if (value == null)
                return null;

            var data = Regex.Match(value,
                    @"^(?<dd>\d{1,2})\s*(?<mmm>[A-Za-z]{3})\s*(?<yyyy>\d{4})$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mmm = data.Groups["mmm"].Value;
            var yyyy = data.Groups["yyyy"].Value;

            var mm = _months[mmm.ToUpperInvariant()];

            _fields.Add(AamvaFields.IssueDate, yyyy + mm + dd);

            // End gets only the last token of the whole record, wherever it lies.
            return _ => End(new[] { fields.Last() });
        }

        private string Format(string d)
        {
            if (d.Length != 2)
                return "0" + d;

            return d;
        }

        private FuncT Names(IEnumerable<string> fields)
        {
            var names = fields.FirstOrDefault();
            if (names == null)
                return null;

            // Splits at the first space, so "A B C" gives first name "A" and middle name "B C",
            // and a single word adds no MiddleName.
            var name = names.Split(new[] { ' ' }, 2);

            var firstname = name.First();
            var midname = name.Skip(1).FirstOrDefault();

            _fields.Add(AamvaFields.FirstName, firstname);

            if( midname != null )
                _fields.Add(AamvaFields.MiddleName, midname);

            var tail = fields.Skip(1) ;

            return _ => Gender(tail);
        }

        private FuncT LastName(IEnumerable<string> fields)
        {
            var ln = fields.FirstOrDefault();
            if (ln == null)
                return null;

            // Only the last name is trimmed; given names and gender are stored as read.
            _fields.Add(AamvaFields.LastName, ln.Trim());

            var tail = fields.Skip(1);

            return _ => Names(tail);
        }

        private FuncT Gender(IEnumerable<string> fields)
        {
            var gender = fields.FirstOrDefault();
            if (gender == null)
                return null;
            _fields.Add(AamvaFields.Gender, gender);

            // Skipping two from token 2 makes the licence number token 4, so token 3 is not read.
            return _ => LicenseNumber( fields.Skip(2));
        }

        private FuncT End(IEnumerable<string> fields)
        {
            var country = fields.FirstOrDefault();
            if( country != null)
            {
                // Without this prefix End adds nothing, so Parse returns null.
                if(country.StartsWith("1234567890"))
                {
                    _fields.Add(AamvaFields.Country, "Republic of South Africa");
                    _fields.Add(AamvaFields.CountryCode, "ZAF");
                    _fields.Add("DTYPE", "ID");
                }

            }

            return null;
        }


        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Each parse starts a dictionary of its own, so no field of an earlier document stays.
            _fields = new Dictionary<string, string>();
            try
            {
                var tokens = scannedText.Split(new[] { '|' });
                // Token 8 is the last read by position, so nine tokens are needed. A result needs
                // ten, since the issue date at 8 cannot also start with ten digits.
                if (tokens.Length < 9)
                    return null;

                FuncT fn = LastName;

                while (fn != null)
                {
                    // Later steps ignore this argument and read the sequence their lambda
                    // captured.
                    fn = fn(tokens);
                }

                if( ! _fields.ContainsKey(AamvaFields.CountryCode))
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
