/*
 * Parses a pipe-separated record holding a "|CIP|" token by reading fixed token positions. The
 * licence number is at 0, names are at 2 and 3, the birth, expiry and issue dates are at 8 to 10,
 * and the class code is at 11. Each step reads the first of the tokens it is given, stores a field
 * and returns the next step over a skipped sequence, and a failed date match ends the chain early.
 * Parse returns whatever was stored, with no minimum count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.CountrySpecial.PAN
{
    [CountrySpecialParser("Panama",
        Priority = 1,
        Guid = "{6A6E1C22-18F2-4F9A-8E11-82B1642339FA}",
        CountryCode = "PAN"
        )]
    internal class PAN_2D : IParser
    {
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();

        protected delegate FuncT FuncT(IEnumerable<string> fields);

        private FuncT LicenseNumber(IEnumerable<string> fields)
        {
            var lic = fields.FirstOrDefault();
            if (lic == null)
                return null;

            _fields.Add(AamvaFields.LicenseNumber, lic);

            // Skipping two makes the first-name step read token 2, so token 1 is not used.
            return _ => FirstName(fields.Skip(2));
        }

        private FuncT FirstName(IEnumerable<string> fields)
        {
            var names = fields.FirstOrDefault();
            if (names == null)
                return null;

            // Splits at the first underscore only, so "A_B_C" gives first name "A" and middle name
            // "B C", and with no underscore no MiddleName key is added.
            var name = names.Split(new[] { '_' }, 2);

            var firstname = name.First();
            var midname = name.Skip(1).FirstOrDefault();

            _fields.Add(AamvaFields.FirstName, firstname);
            if( midname != null)
                _fields.Add(AamvaFields.MiddleName, midname.Replace('_',' '));
            return _ => LastName(fields.Skip(1));
        }

        private FuncT LastName(IEnumerable<string> fields)
        {
            var names = fields.FirstOrDefault();
            if (names == null)
                return null;

            // Underscores in the last name become spaces.
            _fields.Add(AamvaFields.LastName, names.Replace('_',' '));

            
            // Skipping five from token 3 makes the birth date token 8.
            return _ => DateOfBirth(fields.Skip(5));
        }

        private FuncT DateOfBirth(IEnumerable<string> fields)
        {
            var value = fields.FirstOrDefault();
            if (value == null)
                return null;

            // The token must be exactly a day/month/year date, and "5/3/1980" is stored as
            // "19800305".
            var data = Regex.Match(value,
                    @"^(?<dd>\d{1,2})/(?<mm>\d{1,2})/(?<yyyy>\d{4})$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mm = Format(data.Groups["mm"].Value);
            var yyyy = data.Groups["yyyy"].Value;

            _fields.Add(AamvaFields.Birthdate, yyyy + mm + dd);

            return _ => ExpirationDate(fields.Skip(1));
        }


        private FuncT ExpirationDate(IEnumerable<string> fields)
        {
            var value = fields.FirstOrDefault();
            if (value == null)
                return null;

            var data = Regex.Match(value,
                    @"^(?<dd>\d{1,2})/(?<mm>\d{1,2})/(?<yyyy>\d{4})$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mm = Format(data.Groups["mm"].Value);
            var yyyy = data.Groups["yyyy"].Value;

            _fields.Add(AamvaFields.ExpirationDate, yyyy + mm + dd);

            return _ => IssueDate(fields.Skip(1));
        }

        private FuncT IssueDate(IEnumerable<string> fields)
        {
            var value = fields.FirstOrDefault();
            if (value == null)
                return null;

            var data = Regex.Match(value,
                    @"^(?<dd>\d{1,2})/(?<mm>\d{1,2})/(?<yyyy>\d{4})$");

            if (!data.Success)
                return null;

            var dd = Format(data.Groups["dd"].Value);
            var mm = Format(data.Groups["mm"].Value);
            var yyyy = data.Groups["yyyy"].Value;

            _fields.Add(AamvaFields.IssueDate, yyyy + mm + dd);

            return _ => ClassificationCode(fields.Skip(1));
        }

        private FuncT ClassificationCode(IEnumerable<string> fields)
        {
            var class_cd = fields.FirstOrDefault();
            if (class_cd == null)
                return null;

            _fields.Add(AamvaFields.ClassificationCode, class_cd);

            return _ => End();
        }

        private string Format(string d)
        {
            if (d.Length != 2)
                return "0" + d;

            return d;
        }

        /// <summary>
        /// Runs only when every step before it stored its field.
        /// </summary>
        private FuncT End()
        {
            _fields.Add(AamvaFields.Country, "Republic of Panama");
            _fields.Add(AamvaFields.CountryCode, "PAN");
            _fields.Add("DTYPE", "DL");

            return null;
        }


        public ParserResult Parse(string normalizedText, string scannedText)
        {
            try
            {
                // Text without a "|CIP|" token gives null before any field is read.
                if( ! Regex.IsMatch(scannedText, @"\|CIP\|"))
                    return null;

                var tokens = scannedText.Split(new[] { '|' });
                // Token 11 is the last one read, so twelve tokens are needed. Split never yields
                // null, so the steps' null checks do not fire after this, though an empty token is
                // still stored.
                if (tokens.Length < 12)
                    return null;

                

                FuncT fn = LicenseNumber;

                while (fn != null)
                {
                    // Every step after the first ignores this argument and reads the sequence
                    // captured by its lambda.
                    fn = fn(tokens);
                }

                return new ParserResult(
                    new IdentityCardPresenter(_fields),
                    _fields.Keys.ToArray(),
                    new string[0]);
            }
            catch (Exception)
            {
                // Exceptions give null rather than a partial result.
                return null;
            }
        }
    }
}
