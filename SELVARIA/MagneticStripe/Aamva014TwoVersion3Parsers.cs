/*
 * Turns magnetic-stripe text from identity cards into a ParserResult for four layouts: a
 * three-track form marked for Canada and split on '?', a three-track form whose third track opens
 * with '#', a two-track form, and a single-track Australian form. Each Parse calls Init, cuts the
 * text into track strings, returns null if ValidateFormat rejects them, and otherwise runs a fixed
 * sequence of Parse steps. Most steps either add a value to _fields or put the field name on the
 * failed list, and CreateResult builds the result from both. The AAMVA classes override some steps
 * and inherit the rest from AamvaStipeBase, while the Australian class carries its own Init,
 * AddFailed and CreateResult. An exception anywhere inside Parse is caught and also yields null.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// Reads a three-track stripe split on '?'. Its track 3 overrides read fixed positions of the
    /// trimmed third piece: class at 15-16, restrictions 17-26, endorsements 27-30, gender 31,
    /// height 32-34, weight 35-37, hair color 38-40 and eye color 41-43.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000 Canada", Priority = 2,
        Guid = "{7A9D047E-6169-4268-BDD6-8E5D93957CFE}", CountryCode = "CAN")]
    internal sealed class AamvaStripe014_3T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Splitting on '?' leaves a trailing piece after the last sentinel. The Where below
                // drops pieces that hold only line breaks, so tracks[0..2] are the first three real
                // tracks.
                var tracks = Regex.Split(normalizedText, @"\?", RegexOptions.Compiled);
                tracks = tracks.Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))).ToArray();
                // ValidateFormat runs before the length check, so text that leaves fewer than two
                // pieces makes its indexing throw, and the catch returns null.
                if (!ValidateFormat(tracks))
                    return null;

                if (tracks.Length >= 3)
                {
                    // Trim removes surrounding spaces and line breaks, so the fixed positions in
                    // the track 3 overrides count from the first visible character of the piece.
                    _track1 = tracks[0].Trim();
                    _track2 = tracks[1].Trim();
                    _track3 = tracks[2].Trim();
                }
                else
                    return null;

                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseAddress();
                ParseBirthdate();
                ParseJurisdictionCode();
                ParseCity();
                ParsePostalCode();
                ParseIIN();
                ParseExpirationDate();
                ParseEndorsements();
                ParseClass();
                ParseRestrictions();
                ParseHeight();
                ParseWeight();
                ParseEyeColor();
                ParseHairColor();

                return CreateResult();
            }
            catch (Exception x)
            {
                Error(Debug.IndentLevel, x);
            }

            return null;
        }

        #endregion

        #region AamvaStipeBase

        /// <summary>
        /// Rejects a track 1 that starts with '%B' and a digit, then accepts only a track 2 that
        /// starts with ';' followed by '636', e.g. ';636012...'. A track 2 too short for these
        /// reads throws, which Parse's catch turns into null.
        /// </summary>
        protected override bool ValidateFormat(string[] tracks)
        {
            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;

            if (tracks[1][0] != ';')
                return false;

            var id = tracks[1][1];
            if (id != '6')
                return false;

            var iin = tracks[1].Substring(1, 3);
            if (iin != "636")
                return false;

            return true;
        }

        /// <summary>
        /// Gender is the single character at index 31 of track 3 and is kept only if ValidateGender
        /// accepts it; a rejected value or a track 3 of 31 characters or fewer puts Gender on the
        /// failed list.
        /// </summary>
        protected override void ParseGender()
        {
            if (_track3.Length > 31)
            {
                var s = _track3[31].ToString().Trim();
                if (!string.IsNullOrEmpty(s) && ValidateGender(s))
                {
                    _fields.Add(AamvaFields.Gender, s);
                    return;
                }
            }
            AddFailed(AamvaFields.Gender);
        }

        /// <summary>
        /// Height, weight, hair color and eye color share one pattern: a three-character slice,
        /// trimmed and validated. A short track or a rejected value records nothing, not even a
        /// failure.
        /// </summary>
        protected override void ParseHeight()
        {
            if (_track3.Length >= 35)
            {
                var s = _track3.Substring(32, 3).Trim();
                if (!string.IsNullOrEmpty(s) && ValidateHeigth(s))
                {
                    _fields.Add(AamvaFields.HeightFT, s);
                    return;
                }
            }
        }

        protected override void ParseWeight()
        {
            if (_track3.Length >= 38)
            {
                var s = _track3.Substring(35, 3).Trim();
                if (!string.IsNullOrEmpty(s) && ValidateWeight(s))
            	{
                	_fields.Add(AamvaFields.WeightLBS, s);
                	return;
            	}
            }
        }

        protected override void ParseEyeColor()
        {
            if (_track3.Length >= 44)
            {
                var s = _track3.Substring(41, 3).Trim();
                if (!string.IsNullOrEmpty(s) && ValidateEyeColor(s))
                {
                    _fields.Add(AamvaFields.EyeColor, s);
                    return;
                }
            }
        }

        protected override void ParseHairColor()
        {
            if (_track3.Length >= 41)
            {
                var s = _track3.Substring(38, 3).Trim();
                if (!string.IsNullOrEmpty(s) && ValidateHairColor(s))
                {
                    _fields.Add(AamvaFields.HairColor, s);
                    return;
                }
            }
        }

        /// <summary>
        /// Endorsements, restrictions and class have no validator: any non-blank slice is stored,
        /// and a blank slice or a short track is skipped without a failure entry.
        /// </summary>
        protected override void ParseEndorsements()
        {
            if (_track3.Length >= 31)
            {
                var s = _track3.Substring(27, 4).Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.EndorsementsCode, s);
                    return;
                }
            }
        }

        protected override void ParseRestrictions()
        {
            if (_track3.Length >= 27)
            {
                var s = _track3.Substring(17, 10).Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.RestrictionCode, s);
                    return;
                }
            }
        }

        protected override void ParseClass()
        {
            if (_track3.Length >= 17)
            {
                var s = _track3.Substring(15, 2).Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.ClassificationCode, s);
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the leftmost '%' or '#' followed by two characters and a greedy run of 4 to 11
        /// capital letters, digits or whitespace. With '%ABT2P1J9' followed by a character outside
        /// that set, the value is 'T2P1J9'; a value that already holds the space is 7 characters
        /// and is stored as read.
        /// </summary>
        protected override void ParsePostalCode()
        {
            var m = Regex.Match(_track3, @"[%#].{2}(?<postCode>[A-Z\s0-9]{4,11})+?");
            if (m.Success)
            {
                string s = m.Groups["postCode"].Value.Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.Length == 6)
                        s = s.Insert(3, " "); //A1A1B1 -> A1A 1B1
                    _fields.Add(AamvaFields.MailingPostalCode, s);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }

        /// <summary>
        /// Track 1 must start with '%'; the two word characters after it, e.g. 'AB' from
        /// '%ABCALGARY^', become the jurisdiction code.
        /// </summary>
        protected override void ParseJurisdictionCode()
        {
            var m = Regex.Match(_track1, @"^%(\w{2})");
            if (m.Success)
            {
                var j = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(j))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, j);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingJurisdictionCode);
        }

        /// <summary>
        /// '%' is not a word character, so the unanchored pattern starts no earlier than just after
        /// it. For '%ABCALGARY^DOE,JOHN^123 MAIN ST, APT 4^' the groups are 'AB', 'CALGARY',
        /// 'DOE,JOHN' and '123 MAIN ST, APT 4'. When the optional address group takes no part, its
        /// value is empty and MailingAddress goes on the failed list.
        /// </summary>
        protected override void ParseAddress()
        {
            var m = Regex.Match(_track1, @"(?<jc>\w{2})(?<city>[-\w\s'\.\\/]{2,13})\^*(?<name>[-a-zA-Z0-9,\$\s\.']{1,35})\^*(?<address>[-a-zA-Z0-9,#\$\s]{1,})?");
            if (m.Success)
            {
                var s = m.Groups["address"].Value.Trim();
                // Each run of characters other than word characters and '-' becomes one space:
                // '123 MAIN ST, APT 4' becomes '123 MAIN ST APT 4', and 'APT #4' becomes 'APT 4'.
                s = Regex.Replace(s, @"[^-\w]+", " ");
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.MailingAddress, s);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingAddress);
        }

        #endregion
    }

    /// <summary>
    /// Three-track form whose third track must begin with '#'; besides the format check it
    /// overrides only class and postal code.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1,
        Guid = "{40062604-E4AE-40F2-9496-BAF1AEBFA272}")]
    internal sealed class AamvaStripe015_3T : AamvaStipeBase, IParser
    {
        /// <summary>
        /// The value 1 is placed in the inherited _offset once per instance, before any Parse call;
        /// nothing in this class changes it afterwards.
        /// </summary>
        public AamvaStripe015_3T()
        {
            _offset = 1;
        }

        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // '.' does not match a line break, so the text must be one line. The greedy groups
                // put the splits as late as the pattern allows; tracks 1 and 2 lose their closing
                // '?', while track 3 keeps everything to the end.
                var m = Regex.Match(normalizedText, @"^(%.+)\?(;.+)\?(#.+)$", RegexOptions.Compiled);
                if (m.Success)
                {
                    _track1 = m.Groups[1].Value;
                    _track2 = m.Groups[2].Value;
                    _track3 = m.Groups[3].Value;
                }
                else
                    return null;

                if (!ValidateFormat(new[] { _track1, _track2, _track3 }))
                	return null;
                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseAddress();
                ParseBirthdate();
                ParseJurisdictionCode();
                ParseCity();
                ParsePostalCode();
                ParseIIN();
                ParseExpirationDate();
                ParseEndorsements();
                ParseClass();
                ParseRestrictions();
                ParseHeight();
                ParseWeight();
                ParseEyeColor();
                ParseHairColor();

                return CreateResult();
            }
            catch (Exception x)
            {
                Error(Debug.IndentLevel, x);
            }

            return null;
        }

        #endregion

        #region AamvaStipeBase

        /// <summary>
        /// The greedy '.*' selects the last '+', '%' or '#' that has at least 14 characters after
        /// it, and 'fixed' starts 14 past that marker; the class is fixed[1..2]. With only the
        /// leading '#', that is characters 15-16 of track 3: '#' + 13 characters + 'X5 ' gives '5
        /// ', trimmed to '5'.
        /// </summary>
        protected override void ParseClass()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var s = m.Groups["fixed"].Value;
                if (s.Length >= 3)
                {
                    s = s.Substring(1, 2).Trim();
                    if (!string.IsNullOrEmpty(s))
                    {
                        _fields.Add(AamvaFields.ClassificationCode, s);
                        return;
                    }
                }
            }

            AddFailed(AamvaFields.ClassificationCode);
        }

        protected override bool ValidateFormat(string[] tracks)
        {

            if (tracks[1][0] != ';')
                return false;

            var id = tracks[1][1];
            if (id != '6')
                return false;

            var iin = tracks[1].Substring(1, 3);
            if (iin != "636")
                return false;

            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;

            return true;
        }

        /// <summary>
        /// Anchored at the '#' that opens track 3: three characters are skipped and 5 to 9 word or
        /// space characters are taken greedily. Nine characters such as '123456789' become
        /// '12345-6789'; other lengths are stored as read after trimming.
        /// </summary>
        protected override void ParsePostalCode()
        {
            var m = Regex.Match(_track3, @"^#.{3}(?<postalcode>[\w\s\d]{5,9})");
            if (m.Success)
            {
                string s = m.Groups["postalcode"].Value.Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.Length == 9)
                        s = s.Insert(5, "-");
                    _fields.Add(AamvaFields.MailingPostalCode, s);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }

        #endregion
    }

    /// <summary>
    /// Two-track form with no track 3, so only eight steps run and gender, postal code and the
    /// physical-description fields are never attempted.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2,
        Guid = "{225176B4-75D0-4bcf-A374-3B49F02C94D8}")]
    internal sealed class AamvaStripe01_1T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Unlike the three-track parsers, group 1 keeps the '?' that ends track 1; the
                // greedy '.+' ends it at the last '?' directly followed by ';'.
                var m = Regex.Match(normalizedText, @"^(%.+\?)(;.+)$", RegexOptions.Compiled);
                if (m.Success)
                {
                    _track1 = m.Groups[1].Value;
                    _track2 = m.Groups[2].Value;
                }
                else
                    return null;

                if (!ValidateFormat(new[] { _track1, _track2 }))
                    return null;

                ParseLicenseNumber();
                ParseName();
                ParseAddress();
                ParseBirthdate();
                ParseJurisdictionCode();
                ParseCity();
                ParseIIN();
                ParseExpirationDate();

                return CreateResult();
            }
            catch (Exception x)
            {
                Error(Debug.IndentLevel, x);
            }

            return null;
        }

        #endregion

        #region AamvaStipeBase

        protected override bool ValidateFormat(string[] tracks)
        {

            if (tracks[1][0] != ';')
                return false;

            var id = tracks[1][1];
            if (id != '6')
                return false;

            var iin = tracks[1].Substring(1, 3);
            if (iin != "636")
                return false;

            // Besides the track 2 checks, track 1 must open with '%' and two letters, as in '%AB'.
            if (!Regex.Match(tracks[0], @"^%[A-Za-z]{2}").Success)
                return false;

            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Single-track parser that does not derive from AamvaStipeBase: it keeps its own dictionary
    /// and failed list, reads name and license number from one '^'-separated pattern, and adds
    /// Country 'Australia' on every successful parse.
    /// </summary>
    [MagneticStripeParser("Australian DL", Priority = 1,
        Guid = "{3A00C27C-D864-4E57-B484-1F9CFA472619}", CountryCode = "AUS")]
    internal sealed class AustralianStripe01_1T : IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                _track1 = normalizedText;

                if (!ValidateFormat(_track1))
                    return null;

                ParseLicenseNumber();
                ParseName();
                AddCountry();

                return CreateResult();
            }
            catch (Exception x)
            {
                Error(Debug.IndentLevel, x);
                return null;
            }
        }

        private void AddCountry()
        {
            _fields.Add(AamvaFields.Country, "Australia");
        }

        #endregion

        #region Fields

        private string _track1 = string.Empty;

        #endregion

        #region AamvaStipeBase

        private static void Error(int indent, Exception ex)
        {
            Debug.IndentLevel = indent;
        }

        #endregion

        #region ParserBase

        /// <summary>
        /// New collections on every Parse keep one call's fields out of the next; they live on the
        /// instance, so concurrent Parse calls on one instance would share them.
        /// </summary>
        private void Init()
        {
            _fields = new System.Collections.Generic.Dictionary<string, string>();
            _failed = new System.Collections.Generic.List<string>();
        }

        private void AddFailed(string field)
        {
            _failed.Add(field);
        }

        /// <summary>
        /// Requires '%' and then a digit, e.g. '%3...'. Empty or one-character text makes the
        /// indexing throw, and Parse's catch returns null.
        /// </summary>
        private bool ValidateFormat(string track)
        {
            if (track[0] != '%')
                return false;

            if (!char.IsDigit(track[1]))
                return false;

            if (Regex.Match(track, @"^%B\d").Success)
                return false;

            return true;
        }

        #region Parse

        /*       ^ = Field separator
         *       ? = End sentinel */

        private void ParseName()
        {
            // Matches the leftmost '^', up to 30 name characters, '^', up to 10 digits or spaces
            // and a closing '^'. For '%3001234^SMITH JOHN^12345678^?' this yields name 'SMITH
            // JOHN' and license '12345678'.
            var m = Regex.Match(_track1, @"\^(?<name>[-a-zA-Z0-9,\$\s'\.\\/]{1,30})\^(?<lic>[\d\s]{1,10})\^");
            if (m.Success)
            {
                string s = m.Groups["name"].Value.Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.Name, s);
                    return;
                }
            }

            AddFailed(AamvaFields.Name);
        }

        private void ParseLicenseNumber()
        {
            var m = Regex.Match(_track1, @"\^(?<name>[-a-zA-Z0-9,\$\s'\.\\/]{1,30})\^(?<lic>[\d\s]{1,10})\^");
            if (m.Success)
            {
                string s = m.Groups["lic"].Value.Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.LicenseNumber, s);
                    return;
                }
            }

            AddFailed(AamvaFields.LicenseNumber);
        }

        #endregion

        #region Create parser result

        /// <summary>
        /// Recognized names are the dictionary keys at this point; failed names are copied into an
        /// array in the order they were added.
        /// </summary>
        private ParserResult CreateResult()
        {
            var presenter = new SELVARIA.IdentityCardPresenter(_fields);
            var recognizedFields = _fields.Keys.ToArray();
            var failedFields = _failed.ToArray();
            return new ParserResult(presenter, recognizedFields, failedFields);
        }

        #endregion

        #region Fields

        private System.Collections.Generic.List<string> _failed;
        private System.Collections.Generic.Dictionary<string, string> _fields;

        #endregion

        #endregion
    }
}
