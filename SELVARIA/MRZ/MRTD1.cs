/*
 * Reads a three-line travel-document MRZ into named fields. Parse needs at least three lines,
 * stores them in _track1 to _track3, records DTYPE as TD, and runs the readers in order. Each
 * reader matches an anchored pattern and adds its keys to _fields when it matches. Line one
 * supplies the type, issuing code and document number, line two the dates, sex and nationality,
 * and line three the names. ParseType throws unless the first character is A, C or I, which turns
 * the whole parse into a null result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.MRZ
{
    [MrzParser("Travel Document MRtd1", Priority = 1,
        Guid = "{8E4E5D76-B09B-4188-A4AD-AFED449B0721}")]
    internal class MRTD1 : MRBase
    {
        /// <summary>
        /// The first MRZ line. It holds the type, issuing code, document number and its overflow.
        /// </summary>
        protected string _track1;
        /// <summary>
        /// The second MRZ line. It starts with the birth date and holds sex, expiry and
        /// nationality.
        /// </summary>
        protected string _track2;
        /// <summary>
        /// The third MRZ line, read only by ParseName.
        /// </summary>
        protected string _track3;

        public override ParserResult Parse(string normalizedText,
                                           string scannedText)
        {
            try
            {
                string[] tracks = SplitTracks(scannedText);
                if (!CharactersValidator.IsValid(tracks))
                    return null; // raw bytes/unicode => not applicable
                if (tracks.Length < 3)
                    return null;

                this._fields.Add("DTYPE", "TD");

                this._track1 = tracks[0];
                this._track2 = tracks[1];
                this._track3 = tracks[2];

                this.ParseType();
                this.ParseCountryCode();
                this.ParseDocumentNumber();
                this.ParseDataOfBirth();
                this.ParseGender();
                this.ParseExpirationDate();
                this.ParseNationality();
                this.ParseName();

                return new ParserResult(new IdentityCardPresenter(this._fields), this._fields.Keys.ToArray(), new string[] { });
            }
            catch (Exception ex)
            {
                // Exceptions, including the type rejection and duplicate keys from reusing the
                // instance, become a null result.
                MRBase.Error(Debug.IndentLevel, ex);
                return null;
            }
        }

        private void ParseName()
        {
            // Line three starts directly with the surname, with no type or code prefix. Fillers
            // inside the surname become spaces, as in MRPassport, so "AB<CD" gives "AB CD".
            Match match = Regex.Match(
                _track3, @"^(?<ln>[A-Z0-9\<]+)\<\<(?<fn>[A-Z0-9]+)\<(?<mn>[A-Z0-9]*)");
            // The middle name stops at the first filler, so "SMITH<<JOHN<PAUL<ANN" keeps only
            // PAUL.
            if (match.Success)
            {
                string lastName = match.Groups["ln"].Value.Replace("<", " ");
                string firstName = match.Groups["fn"].Value;
                string middleName = match.Groups["mn"].Value;
                _fields.Add(MrzFields.LastName, lastName);
                _fields.Add(MrzFields.FirstName, firstName);
                _fields.Add(MrzFields.MiddleName, middleName);
            }
            else
            {
                // Fallback when no '<<' break is found: single fillers split the parts and the
                // surname is stored as matched, so "SMITH<JOHN<PAUL" gives SMITH, JOHN and PAUL.
                match = Regex.Match(
                    _track3, @"^(?<ln>[A-Z0-9]+)\<(?<fn>[A-Z0-9]*)\<(?<mn>[A-Z0-9]*)");
                if (match.Success)
                {
                    string lastName = match.Groups["ln"].Value;
                    string firstName = match.Groups["fn"].Value;
                    string middleName = match.Groups["mn"].Value;
                    _fields.Add(MrzFields.LastName, lastName);
                    _fields.Add(MrzFields.FirstName, firstName);
                    _fields.Add(MrzFields.MiddleName, middleName);
                }
            }
        }

        private void ParseNationality()
        {
            // Positions 16-18 of line two.
            Match match = Regex.Match(_track2, @"^.{15}(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                // 16-18 - Nationality using 3-character code. ICAO 9303
                string nationality = match.Groups["cc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.Nationality, nationality);
            }
        }

        private void ParseExpirationDate()
        {
            Match match = Regex.Match(_track2, @"^.{8}(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                // 9-14 - Date of Expiry YYMMDD
                string yearString = match.Groups["yy"].Value;
                string monthString = match.Groups["mm"].Value;
                string dayString = match.Groups["dd"].Value;
                // Expiry sits at positions 9-14, after the birth date, its check digit and sex.
                // "20" is prepended as text, so 270315 becomes "20270315".
                _fields.Add(MrzFields.ExpirationDate, 20 + yearString + monthString + dayString);
            }
        }

        private void ParseGender()
        {
            // Position 8; a '<' leaves the Gender key absent.
            Match match = Regex.Match(_track2, @"^.{7}(?<gender>[FM\<])");
            if (match.Success)
            {
                // 8 - Sex M Male, F Female, < Unspecified
                string gender = match.Groups["gender"].Value.Trim(new char[] { '<' });
                if (!string.IsNullOrEmpty(gender))
                    _fields.Add(MrzFields.Gender, gender);
            }
        }

        private void ParseDataOfBirth()
        {
            // The birth date opens line two, so there is no offset. yy 85, mm 03, dd 15 give
            // "19850315", while a 1900s year more than 100 years back is moved to 2000 + yy.
            Match match = Regex.Match(_track2, @"^(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                // 1-6 - Date of Birth YYMMDD
                int yearInt = int.Parse(match.Groups["yy"].Value);
                string monthString = match.Groups["mm"].Value;
                string dayString = match.Groups["dd"].Value;
                // 7 - Date of Birth Check-digit
                int year = 1900 + yearInt;
                if (DateTime.Now.Year - year > 100)
                    year = 2000 + yearInt;
                _fields.Add(MrzFields.DateOfBirth, year + monthString + dayString);
            }
        }

        private void ParseDocumentNumber()
        {
            
            // Skips the type and issuing code, then reads nine number characters and the check
            // position at 15; "X1234<<<<7" yields "X1234".
            Match match = Regex.Match(_track1, @"^.{5}(?<num>[\w\d\<]{9})(?<ctrl_num>[\<\d])");
            if (match.Success)
            {
                // 6-14 - Document Number Document number
                string number = match.Groups["num"].Value.Trim(new char[] { '<' });
                // 15 - Document Number Check-digit
                string controlNumber = match.Groups["ctrl_num"].Value;
                // check if document number is too long, has to be fixed
                if (controlNumber == "<")
                {
                    // Applies only if the rest of line one is word characters ending in a digit
                    // and then only fillers. ext_num backs off to leave that final digit out, so
                    // "AB123<<<" from position 16 appends "AB12".
                    match = Regex.Match(_track1, @"^.{15}(?<ext_num>[\w\d]*)(?<ctrl_num>\d)\<*$");
                    if (match.Success)
                    {
                        string extendedNumber = match.Groups["ext_num"].Value.Trim(new char[] { '<' });
                        string extendedControlNumber = match.Groups["ctrl_num"].Value;
                        // DN + Optional data (max 14 chars) + Check digit
                        number += extendedNumber;
                    }
                }
                this._fields.Add(MrzFields.DocumentNumber, number);
            }
        }

        private void ParseCountryCode()
        {
            // Positions 3-5 of line one, with fillers made into spaces: "D<<" becomes "D  ".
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
                // [ACI][A-Z0-9\<]
                string acIType = match.Groups["type"].Value;
                // the A/C/I types have a subtype: C/I/A
                string subType = match.Groups["sub_type"].Value;
                _fields.Add(MrzFields.DocumentType, acIType + subType);
                return;
            }
            // Caught in Parse, which then returns null.
            throw new ParserException("Invalid Type");
        }
    }
}
