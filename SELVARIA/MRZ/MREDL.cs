/*
 * Parses an enhanced driver's license machine-readable zone into named fields. Parse splits the
 * scan into tracks and rejects it unless the characters pass CharactersValidator and there are at
 * least three tracks. It then copies the first three tracks into the track fields and runs the
 * extractors in a fixed order. Each extractor matches a regex at a fixed offset in one track and
 * adds to the shared _fields collection only on a match, so a field that does not match is simply
 * absent. ParseType throws on a mismatch; that, or any other exception, makes Parse log it and
 * return null.
 */
using SELVARIA.aamva_parser;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MRZ
{
    [MrzParser("Enhanced Drivers License", Priority = 2, Guid = "{8BC8A554-9719-4ED9-A457-C209E40F5A38}")]
    internal class MREDL : MRBase
    {
        /// <summary>
        /// Assigned by Parse before any extractor runs; the extractors read these fields directly,
        /// so they depend on Parse having set them first.
        /// </summary>
        protected string _track1;
        protected string _track2;
        protected string _track3;

        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            try
            {
                var tracks = MRBase.SplitTracks(scannedText);

                if (!CharactersValidator.IsValid(tracks))
                    return null;
                if (tracks.Length < 3)
                    return null;

                // Added before any extraction, so every result this method returns carries it.
                _fields.Add("DTYPE", "DL");
                _track1 = tracks[0];
                _track2 = tracks[1];
                _track3 = tracks[2];

                // Runs first because it is the one extractor that throws; the catch below turns
                // that into a null result for the whole scan.
                ParseType();

                ParseCountryCode();

                ParseDocumentNumber();

                ParseDataOfBirth();

                ParseGender();

                ParseExpirationDate();

                ParseNationality();

                ParseState();

                ParseName();

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), new string[0]);
            }
            catch (Exception e)
            {
                // The ParserException from ParseType is logged and swallowed here at the current
                // Debug indent level, along with any other failure.
                MRBase.Error(Debug.IndentLevel, e);
                return null;
            }
        }

        /// <summary>
        /// Reads two capital letters at offsets 26 and 27 of track 2; a digit or '&lt;' there, or a
        /// shorter track, adds no code.
        /// </summary>
        private void ParseState()
        {
            // SSNNNNN<<<<<<<<<<<<<<<MI  021027<6109MIP6201TE

            var match = Regex.Match(_track2, @"^.{26}(?<jc>[A-Z]{2})");
            if (match.Success)
            {
                var jc = match.Groups["jc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.JC, jc);
            }
        }

        private void ParseName()
        {
            // The greedy last-name group ends at the last "<<" that is still followed by a name
            // and a '<'. So "A<<B<<C<D" gives last "A<<B", first "C" and middle "D", and
            // "DOE<<JOHN<<<" gives an empty middle name.
            var match = Regex.Match(_track3, @"^(?<ln>[A-Z0-9\<]+)\<\<(?<fn>[A-Z0-9]+)\<(?<mn>[A-Z0-9]*)");
            if (match.Success)
            {
                var ln = match.Groups["ln"].Value;
                var fn = match.Groups["fn"].Value;
                var mn = match.Groups["mn"].Value;

                _fields.Add(MrzFields.LastName, ln);
                _fields.Add(MrzFields.FirstName, fn);
                _fields.Add(MrzFields.MiddleName, mn);
            }
            else
            {
                // Used when no "<<" split fits. For example, "DOE<JOHN<PAUL" gives DOE, JOHN and
                // PAUL; if this pattern also fails, no name field is added.
                match = Regex.Match(_track3, @"^(?<ln>[A-Z0-9]+)\<(?<fn>[A-Z0-9]*)\<(?<mn>[A-Z0-9]*)");
                if (match.Success)
                {
                    var ln = match.Groups["ln"].Value;
                    var fn = match.Groups["fn"].Value;
                    var mn = match.Groups["mn"].Value;

                    _fields.Add(MrzFields.LastName, ln);
                    _fields.Add(MrzFields.FirstName, fn);
                    _fields.Add(MrzFields.MiddleName, mn);
                }
            }
        }

        /// <summary>
        /// Nationality is the three characters at positions 16 to 18 of track 2, with '&lt;' turned
        /// into spaces.
        /// </summary>
        private void ParseNationality()
        {
            var match = Regex.Match(_track2, @"^.{15}(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                var cc = match.Groups["cc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.Nationality, cc);
            }
        }

        /// <summary>
        /// Reads six digits at offsets 8 to 13 of track 2 as YYMMDD and always prefixes "20", so
        /// "271015" becomes "20271015"; the date is not checked for validity.
        /// </summary>
        private void ParseExpirationDate()
        {
            var match = Regex.Match(_track2, @"^.{8}(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                var yy = match.Groups["yy"].Value;
                var mm = match.Groups["mm"].Value;
                var dd = match.Groups["dd"].Value;
                var date = "20" + yy + mm + dd;
                _fields.Add(MrzFields.ExpirationDate, date);
            }
        }

        private void ParseGender()
        {
            // Offset 7 of track 2 holds F, M or '<'; a '<' trims to an empty string, so no Gender
            // field is added.
            var match = Regex.Match(_track2, @"^.{7}(?<gender>[FM\<])");
            if (match.Success)
            {
                var gender = match.Groups["gender"].Value.Trim(new char[] { '<'});
                if (!String.IsNullOrEmpty(gender))
                {
                    _fields.Add(MrzFields.Gender, gender);
                }
            }
        }

        /// <summary>
        /// Reads the birth date as YYMMDD from the start of track 2. 19yy is used unless it lies
        /// more than 100 years before the current year, in which case 20yy is used: yy=85 gives
        /// 1985, and yy=05 gives 2005 once the current year is past 2005.
        /// </summary>
        private void ParseDataOfBirth()
        {
            var match = Regex.Match(_track2, @"^(?<yy>\d{2})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                var yy = int.Parse(match.Groups["yy"].Value);
                var mm = match.Groups["mm"].Value;
                var dd = match.Groups["dd"].Value;

                var tempYear = 1900 + yy;
                if ((DateTime.Now.Year - tempYear) > 100)
                    tempYear = 2000 + yy;

                // An int plus a string concatenates, so 1985 + "03" + "12" gives "19850312".
                var date = tempYear + mm + dd;
                _fields.Add(MrzFields.DateOfBirth, date);
            }
        }

        private void ParseDocumentNumber()
        {
            // SSNNNNN<<<<<<<<<<<<<<<MI  021027<6109MIP6201TE
            var match = Regex.Match(_track1, @"^.{5}(?<num>[\w\d\<]{9})(?<ctrl_num>[\<\d])");
            if (match.Success)
            {
                var num = match.Groups["num"].Value.Trim(new char[] { '<' });

                if (match.Groups["ctrl_num"].Value == "<")
                {
                    // попробовать расширенный варан, когда номер ID более 9  знаков.
                    
                    match = Regex.Match(_track1, @"^.{15}(?<ext_num>[\w\d]*)(?<ctrl_num>\d)\<*$");
                    if (match.Success)
                    {
                        var ext = match.Groups["ext_num"].Value.Trim(new char[] { '<' });
                        var ctrl_num = match.Groups["ctrl_num"].Value;
                        num += ext;
                    }
                }

                _fields.Add(MrzFields.DocumentNumber, num);
            }
        }

        private void ParseCountryCode()
        {
            // Reads offsets 2 to 4 of track 1 and shows the '<' filler as spaces, so "US<" becomes
            // "US ".
            var match = Regex.Match(_track1, @"^..(?<cc>[\w\<]{3})");
            if (match.Success)
            {
                var cc = match.Groups["cc"].Value.Replace("<", " ");
                _fields.Add(MrzFields.CountryCode, cc);
            }
        }

        private void ParseType()
        {
            var match = Regex.Match(_track1, @"^(?<type>[ACI])(?<sub_type>[A-Z0-9\<])");
            if (match.Success)
            {
                var type = match.Groups["type"].Value;
                var sub_type = match.Groups["sub_type"].Value;
                _fields.Add(MrzFields.DocumentType, type + sub_type);
            }
            else
                throw new ParserException("Invalid Type");
        }
    }
}
