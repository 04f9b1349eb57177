/*
 * Reads a two-line travel-document MRZ, laid out like the passport one, into named fields. Parse
 * keeps the first two split lines, records DTYPE as TD, and runs the readers in order. Each reader
 * applies an anchored pattern to one line and adds its keys to _fields, and a failed pattern just
 * leaves its keys out. Line one gives the type, issuing code and names, and line two the number,
 * dates, sex and nationality. ParseType throws unless the line starts with A, C or I, so other
 * documents end with a null result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.MRZ
{
    [MrzParser("Travel Document MRtd2", Priority = 1,
        Guid = "{5EE92129-8405-42C2-A638-B35A1E9E40A4}")]
    internal class MRTD2 : MRBase
    {
        /// <summary>
        /// The first MRZ line. Type, issuing code and names are read from it.
        /// </summary>
        protected string _track1;
        /// <summary>
        /// The second MRZ line. The number, nationality, dates and sex are read from it at fixed offsets,
        /// and the overflow of a long number from its optional data.
        /// </summary>
        protected string _track2;

        public override ParserResult Parse(string normalizedText,
                                           string scannedText)
        {
            try
            {
                var tracks = SplitTracks(scannedText);
                if (!CharactersValidator.IsValid(tracks))
                    return null; // raw bytes/unicode => not applicable
                // Only the first two lines are used; fewer lines means the parser does not apply.
                if (tracks.Length < 2)
                    return null;
                this._track1 = tracks[0];
                this._track2 = tracks[1];
                this._fields.Add("DTYPE", "TD");

                // ParseType runs first so a wrong type stops the parse before any other field is
                // read.
                this.ParseType();
                this.ParseCountryCode();
                this.ParseName();
                this.ParseDocumentNumber();
                this.ParseDataOfBirth();
                this.ParseGender();
                this.ParseExpirationDate();
                this.ParseNationality();

                // The keys collected so far form the result's key list, beside an empty array.
                return new ParserResult(
                    new IdentityCardPresenter(this._fields),
                    this._fields.Keys.ToArray(), new string[] { });
            }
            catch (Exception ex)
            {
                // Every exception, the type rejection included, is turned into a null result.
                MRBase.Error(Debug.IndentLevel, ex);
                return null;
            }
        }

        private void ParseName()
        {
            // After five characters of type and code, the greedy surname backtracks to the last
            // '<<' that is followed by a name and '<'. "I<XYZSMITH<<JOHN<<<<" gives SMITH, JOHN
            // and an empty middle name once the trailing fillers are trimmed.
            Match match = Regex.Match(
                _track1, @"^.{5}(?<ln>[A-Z0-9\<]+)\<\<(?<fn>[A-Z0-9]+)\<(?<mn>[A-Z0-9\<]*)");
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
            else
            {
                // Fallback with single '<' separators, where the first and middle names may be
                // empty. "I<XYZSMITH<<JOHN" has no filler after JOHN, so it lands here as SMITH,
                // an empty first name and JOHN.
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
            // Positions 11-13 of line two.
            Match match = Regex.Match(_track2, @"^.{10}(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                // 11-13 - Nationality using 3-character code. ICAO 9303
                string nationality = match.Groups["cc"].Value.Replace("<", " ");
                // Fillers become spaces, so "D<<" is stored as "D  ".
                _fields.Add(MrzFields.Nationality, nationality);
            }
        }

        private void ParseExpirationDate()
        {
            Match match = Regex.Match(_track2, @"^.{21}(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                // 22-27 - Date of Expiry YYMMDD
                string yearString = match.Groups["yy"].Value;
                string monthString = match.Groups["mm"].Value;
                string dayString = match.Groups["dd"].Value;
                // 20 plus the year text concatenates, so 270315 is stored as "20270315".
                _fields.Add(MrzFields.ExpirationDate, 20 + yearString + monthString + dayString);
            }
        }

        private void ParseGender()
        {
            // Position 21 must be F, M or '<'; a '<' adds no Gender key.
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
            Match match = Regex.Match(_track2, @"^.{13}(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                // 14-19 - Date of Birth YYMMDD
                int yearInt = int.Parse(match.Groups["yy"].Value);
                string monthString = match.Groups["mm"].Value;
                string dayString = match.Groups["dd"].Value;
                // Uses 1900 + yy unless that is over 100 years before the current year, and then
                // 2000 + yy; yy 85 with 0315 yields "19850315".
                int year = 1900 + yearInt;
                if (DateTime.Now.Year - year > 100)
                    year = 2000 + yearInt;
                _fields.Add(MrzFields.DateOfBirth, year + monthString + dayString);
            }
        }

        private void ParseDocumentNumber()
        {
            // The first nine characters minus fillers form the number, and the tenth is the check
            // position; "AB12345<<3" gives "AB12345".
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
                    // A '<' check character means the number continues in the optional data of
                    // line two from position 29, up to its check digit and a filler.
                    match = Regex.Match(_track2, @"^.{28}(?<ext_num>[\w\d]*)(?<ctrl_num>\d)\<");
                    if (match.Success)
                    {
                        // The greedy ext_num gives back the last digit that is followed by '<' as
                        // the check digit, so optional data "CD456<" appends "CD45".
                        string extendedNumber = match.Groups["ext_num"].Value.Trim(new char[] { '<' });
                        string extendedControlNumber = match.Groups["ctrl_num"].Value;
                        // PN + Optional data (max 12 chars) + Check digit
                        number += extendedNumber;
                    }
                }
                this._fields.Add(MrzFields.DocumentNumber, number);
            }
        }

        private void ParseCountryCode()
        {
            // Issuing code from positions 3-5 of line one, with fillers turned into spaces.
            Match match = Regex.Match(_track1, @"^..(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                string countryCode = match.Groups["cc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.CountryCode, countryCode);
            }
        }

        private void ParseType()
        {
            Match match = Regex.Match(_track1, @"^(?<type>[ACI])(?<sub_type>[A-Z0-9\<])");
            if (match.Success)
            {
                // document type
                string acIType = match.Groups["type"].Value;
                // the A/C/I types have a subtype: C/I/A
                string subType = match.Groups["sub_type"].Value;
                _fields.Add(MrzFields.DocumentType, acIType + subType);
                return;
            }
            // Rejects other documents; Parse catches this and returns null.
            throw new ParserException("Invalid Type");
        }
    }
}
