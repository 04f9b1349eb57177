using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.MRZ
{
    /// <summary>
    /// Registers this class as an MRZ parser. The Guid identifies it, and the description text is
    /// stored as the attribute's Version.
    /// </summary>
    [MrzParser("Machine Readable Passport", Priority = 1,
        Guid = "{277A8641-F69D-44B7-B028-96563DBFDBA4}")]
    internal class MRVisa : MRBase
    {
        /// <summary>
        /// The first MRZ line as split by SplitTracks. ParseType, ParseCountryCode and ParseName
        /// read it.
        /// </summary>
        protected string _track1;
        /// <summary>
        /// The second MRZ line. The document number, nationality, birth date, sex and expiry date are read from
        /// it at fixed offsets, and ParseDocumentNumber reads its optional data when the number overflows.
        /// </summary>
        protected string _track2;

        public override ParserResult Parse(string normalizedText,
                                           string scannedText)
        {
            try
            {
                // SplitTracks has already dropped blank lines and one-character lines, so
                // tracks[0] and tracks[1] are the first two lines with content.
                var tracks = SplitTracks(scannedText);
                if (!CharactersValidator.IsValid(tracks))
                    return null; // raw bytes/unicode => not applicable
                // Fewer than two lines means this two-line layout cannot apply. Returning null
                // lets another parser try.
                if (tracks.Length < 2)
                    return null;
                this._track1 = tracks[0];
                this._track2 = tracks[1];
                // The "DTYPE" tag is added before ParseType runs. If ParseType then throws, the
                // catch below still returns null.
                this._fields.Add("DTYPE", "VISA");

                // ParseType must run first. It throws on any first character other than 'V', so
                // the other steps run only for visa lines.
                this.ParseType();
                this.ParseCountryCode();
                this.ParseName();
                this.ParseDocumentNumber();
                this.ParseDataOfBirth();
                this.ParseGender();
                this.ParseExpirationDate();
                this.ParseNationality();

                return new ParserResult(
                    new IdentityCardPresenter(this._fields),
                    this._fields.Keys.ToArray(), new string[] { });
            }
            catch (Exception ex)
            {
                // Every failure, including a ParserException from ParseType or a duplicate key in
                // _fields, ends here and yields null instead of a partial result.
                MRBase.Error(Debug.IndentLevel, ex);
                return null;
            }
        }

        private void ParseName()
        {
            // The last name runs up to a "<<" that is followed by a first name and one '<'. For
            // "V<XXXSMITH<<JOHN<PAUL<<<" this gives SMITH, JOHN and PAUL.
            Match match = Regex.Match(
                _track1, @"^.{5}(?<ln>[A-Z0-9\<]+)\<\<(?<fn>[A-Z0-9]+)\<(?<mn>[A-Z0-9\<]*)");
            if (match.Success)
            {
                // '<' is the MRZ filler, so it is turned into spaces inside multi-part surnames.
                string lastName = match.Groups["ln"].Value.Replace("<", " ");
                string firstName = match.Groups["fn"].Value;
                string middleName = match.Groups["mn"].Value
                                         .Trim(new[] { '<' }).Replace("<", " ");
                _fields.Add(MrzFields.LastName, lastName);
                _fields.Add(MrzFields.FirstName, firstName);
                _fields.Add(MrzFields.MiddleName, middleName);
            }
            else
            {
                // This fallback handles lines with a single '<' between the names. Here the last
                // name cannot contain '<'.
                match = Regex.Match(
                    _track1, @"^.{5}(?<ln>[A-Z0-9]+)\<(?<fn>[A-Z0-9]*)\<(?<mn>[A-Z0-9]*)");
                if (match.Success)
                {
                    string lastName = match.Groups["ln"].Value.Replace("<", " ");
                    string firstName = match.Groups["fn"].Value;
                    string middleName = match.Groups["mn"].Value
                                         .Trim(new[] { '<' }).Replace("<", " ");
                    _fields.Add(MrzFields.LastName, lastName);
                    _fields.Add(MrzFields.FirstName, firstName);
                    _fields.Add(MrzFields.MiddleName, middleName);
                }
            }
        }

        private void ParseNationality()
        {
            // The three characters after the first 10 characters of line two, positions 11-13.
            Match match = Regex.Match(_track2, @"^.{10}(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                // 11-13 - Nationality using 3-character code. ICAO 9303
                string nationality = match.Groups["cc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.Nationality, nationality);
            }
        }

        private void ParseExpirationDate()
        {
            // Skips 21 characters to the six expiry digits at positions 22-27 of line two.
            Match match = Regex.Match(_track2, @"^.{21}(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                // 22-27 - Date of Expiry YYMMDD
                string yearString = match.Groups["yy"].Value;
                string monthString = match.Groups["mm"].Value;
                string dayString = match.Groups["dd"].Value;
                // 20 is an int, so '+' turns it into text. For yy=31, mm=06 and dd=15 the value is
                // "20310615", so the century is always 20xx.
                _fields.Add(MrzFields.ExpirationDate, 20 + yearString + monthString + dayString);
            }
        }

        private void ParseGender()
        {
            // Sex is position 21. A '<' (unspecified) trims to empty, so no Gender field is added.
            Match match = Regex.Match(_track2, @"^.{20}(?<gender>[FM\<])");
            if (match.Success)
            {
                // 21 - Sex M Male, F Female, < Unspecified
                string gender = match.Groups["gender"].Value.Trim(new[] { '<' });
                if (!string.IsNullOrEmpty(gender))
                    _fields.Add(MrzFields.Gender, gender);
            }
        }

        private void ParseDataOfBirth()
        {
            // Skips 13 characters to the birth date at positions 14-19. Only digits match, so an
            // unreadable date simply leaves the field out.
            Match match = Regex.Match(_track2, @"^.{13}(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                // 14-19 - Date of Birth YYMMDD
                int yearInt = int.Parse(match.Groups["yy"].Value);
                string monthString = match.Groups["mm"].Value;
                string dayString = match.Groups["dd"].Value;
                // Two-digit years are first taken as 19yy and moved to 20yy if that would be more
                // than 100 years ago. With yy=45 the year stays 1945 while under a century old.
                // With yy=05, 1905 becomes 2005 once the current year passes 2005.
                int year = 1900 + yearInt;
                if (DateTime.Now.Year - year > 100)
                    year = 2000 + yearInt;
                // The int year is concatenated with the month and day text, giving a string such
                // as "19450312".
                _fields.Add(MrzFields.DateOfBirth, year + monthString + dayString);
            }
        }

        private void ParseDocumentNumber()
        {
            // Nine characters of number followed by a check character. Trailing '<' fillers are
            // trimmed from the number.
            Match match = Regex.Match(_track2, @"^(?<num>[\w\d\<]{9})(?<ctrl_num>[\<\d])");
            if (match.Success)
            {
                // 1-9 - Passport Number Passport number
                string number = match.Groups["num"].Value.Trim(new char[] { '<' });
                // 10 - Passport Number Check-digit
                string controlNumber = match.Groups["ctrl_num"].Value;
                // check if document number is too long, has to be fixed
                if (controlNumber == "<")
                {
                    // A '<' in place of the check digit marks a number longer than nine
                    // characters. The rest is read from the optional data at position 29 of line
                    // two, up to the final digit before the trailing fillers.
                    match = Regex.Match(_track2, @"^.{28}(?<ext_num>[\w\d]*)(?<ctrl_num>\d)\<*$");
                    if (match.Success)
                    {
                        string extendedNumber = match.Groups["ext_num"].Value.Trim(new char[] { '<' });
                        string extendedControlNumber = match.Groups["ctrl_num"].Value;
                        // PN + Optional data (max 12 chars) + Check digit
                        number += extendedNumber;
                    }
                }
                // The value is stored under the key MrzFields.DocumentNumber, which is
                // "LicenseNumber".
                this._fields.Add(MrzFields.DocumentNumber, number);
            }
        }

        private void ParseCountryCode()
        {
            // The issuing code is characters 3-5, right after the two type characters. A filler
            // '<' becomes a space.
            Match match = Regex.Match(_track1, @"^..(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                string countryCode = match.Groups["cc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.CountryCode, countryCode);
            }
        }

        private void ParseType()
        {
            // type [V] can be an either A (V indicates that the document is a visa [instead V takes the place P - Passport]) 
            // or B (M for multiple entry visa or O for visa valid for a single entry only or other possible options)
            Match match = Regex.Match(_track1, @"^(?<type>[V])(?<sub_type>[A-Z0-9\<])");
            if (match.Success)
            {
                // document type
                string acIType = match.Groups["type"].Value;
                string subType = match.Groups["sub_type"].Value;
                _fields.Add(MrzFields.DocumentType, acIType + subType);
                return;
            }
            // Throwing here is what rejects non-visa input. Parse catches it and returns null.
            throw new ParserException("Invalid Type");
        }
    }
}
