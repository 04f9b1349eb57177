/*
 * Parses five more stripe layouts into a ParserResult through the shared AamvaStipeBase steps,
 * each class cutting the text into tracks its own way: one-track text accepted by any of three end
 * shapes, two tracks with '%' removed from track 1 and the ';' piece stored as track 3,
 * line-separated tracks whose track 2 carries an extra character after ';', and two '?'-separated
 * three-track forms with a '%' third track. Every Parse calls Init first, assigns the track
 * strings, returns null if ValidateFormat rejects them, and otherwise runs its fixed list of steps
 * before CreateResult. Overrides replace some steps, among them the license number, birth date and
 * expiration date reads of '='-separated track 2 fields in AamvaStripe019_3T. Any exception inside
 * Parse is caught and yields null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// Single-track form: the whole text becomes track 1 and only the name, address, jurisdiction
    /// and city steps run.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2,
        Guid = "{6DE49841-1041-4E1B-8431-FEA4AF6BF33F}")]
    internal sealed class AamvaStripe016_1T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // The text passes if it has any of three shapes: track 1 ending in '^', optional
                // whitespace and '?'; a '?' followed by 1 to 10 final characters; or '%' and 40 to
                // 70 characters before a final '?'. In every case the whole text, including
                // anything after the '?', becomes track 1.
                if (Regex.Match(normalizedText, @"^%(?<track1>.+)\^\s*\?$", RegexOptions.Compiled).Success ||
                    Regex.Match(normalizedText, @"^%(?<track1>.+)\?(?<end>.{1,10})$", RegexOptions.Compiled).Success ||
                    Regex.Match(normalizedText, @"^%(?<track1>.{40,70})\?$", RegexOptions.Compiled).Success
                    )
                    _track1 = normalizedText;
                else
                    return null;

                if (!ValidateFormat(new string[] { _track1 }))
                    return null;

                ParseName();
                ParseAddress();
                ParseJurisdictionCode();
                ParseCity();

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
            if (!Regex.Match(tracks[0], @"^%[A-Za-z]{2}").Success)
                return false;

            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Two-track form whose ';' piece is stored in _track3, so the overrides below read it as track
    /// 3; _track2 is not assigned here.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 3,
        Guid = "{A135477F-75A7-48DC-A9F1-82843CF97FC6}")]
    internal sealed class AamvaStripe017_2T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Removing '\n' lets '.' run across what were separate lines, since '.' matches
                // '\r' but not '\n'.
                normalizedText = normalizedText.Replace("\n", "");
                // Group track1 leaves out the opening '%', which is why the format check and the
                // jurisdiction override below look at the very start; the greedy group ends at the
                // last '?' directly followed by ';'.
                var m = Regex.Match(normalizedText, @"^%(?<track1>.+)\?(?<track3>;.+)$", RegexOptions.Compiled);
                if (m.Success)
                {
                    _track1 = m.Groups["track1"].Value;
                    _track3 = m.Groups["track3"].Value;
                }
                else
                    return null;

                if (!ValidateFormat(new string[] { _track1, null, _track3 }))
                    return null;

                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseAddress();
                ParseJurisdictionCode();
                ParseCity();
                ParsePostalCode();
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

        protected override bool ValidateFormat(string[] tracks)
        {
            if (!Regex.Match(tracks[0], @"^[A-Za-z]{2}").Success)
                return false;

            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;
            return true;
        }

        /// <summary>
        /// Uses the marker rule also used for class in AamvaStripe015_3T: the last '+', '%' or '#'
        /// with at least 14 characters after it, and 'fixed' starting 14 past it. The number is the
        /// 12 untrimmed characters at fixed[41 + _offset]; with _offset 0 that is fixed[41..52], so
        /// fixed needs 53 characters or LicenseNumber goes on the failed list.
        /// </summary>
        protected override void ParseLicenseNumber()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var s = m.Groups["fixed"].Value;
                var offset = 41 + _offset;
                if (s.Length >= offset + 12)
                {
                    s = s.Substring(offset, 12);
                    if (!string.IsNullOrEmpty(s))
                    {
                        _fields.Add(AamvaFields.LicenseNumber, s);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }

        /// <summary>
        /// Not anchored: the leftmost '%' followed by any two characters and 5 to 9 digits. A
        /// nine-digit run such as '123456789' is stored as '12345-6789'.
        /// </summary>
        protected override void ParsePostalCode()
        {
            var m = Regex.Match(_track3, @"%.{2}(?<postalcode>\d{5,9})");
            if (m.Success)
            {
                var s = m.Groups["postalcode"].Value.Trim();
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

        /// <summary>
        /// 'fixed' starts 14 characters after the marker, so fixed[16] is the 30th character after
        /// it; any non-blank character there is stored as the gender.
        /// </summary>
        protected override void ParseGender()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var s = m.Groups["fixed"].Value;
                if (s.Length > 16)
                {
                    s = s.Substring(16, 1).Trim();
                    if (!string.IsNullOrEmpty(s))
                    {
                        _fields.Add(AamvaFields.Gender, s);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.Gender);
        }

        /// <summary>
        /// Reads the first two word characters of the '%'-stripped track 1, e.g. 'AB' from
        /// 'ABCALGARY^'.
        /// </summary>
        protected override void ParseJurisdictionCode()
        {
            var m = Regex.Match(_track1, @"^(\w{2})");
            if (m.Success)
            {
                var jc = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(jc))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, jc);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingJurisdictionCode);
        }

        #endregion
    }

    /// <summary>
    /// Three tracks given on separate lines, with one extra character between the ';' of track 2
    /// and its '636' prefix.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000 AR", Priority = 2,
        Guid = "{A502641B-34A5-46BF-BC71-B55E81450069}")]
    internal sealed class AamvaStripe018_3T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Pieces of one character or less and blank pieces are dropped, leaving the tracks
                // in order, and each is trimmed of spaces and double quotes. '\r\n' is listed
                // first so it counts as one separator rather than two.
                var stack = Regex.Split(normalizedText, "\r\n|\n\n|\r|\n")
                            .Where(s => s.Length > 1)
                            .Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", "").Trim()))
                            .Select(t => t.Trim(' ', '"')).ToArray();
                // Validation runs before assignment; its check for at least three pieces keeps
                // stack[2] in range.
                if (!ValidateFormat(stack))
                    return null;
                _track1 = stack[0];
                // Drops ';' and the extra character, then restores ';': ';X636014...' becomes
                // ';636014...', the shape the other parsers' format checks accept.
                _track2 = ";" + stack[1].Substring(2);
                _track3 = stack[2];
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

        protected override bool ValidateFormat(string[] tracks)
        {
            // Five characters cover the read at index 2 and Substring(2, 3). The '636' prefix is
            // looked for one place later than in the other parsers because the extra character is
            // still present here.
            if (tracks.Length < 3 || tracks[1].Length < 5)
                return false;

            if (tracks[1][0] != ';')
                return false;
            var id = tracks[1][2];
            if (id != '6')
                return false;

            var iin = tracks[1].Substring(2, 3);
            if (iin != "636")
                return false;

            if (!Regex.Match(tracks[0], @"^%[A-Za-z]{2}").Success)
                return false;

            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;

            return true;
        }

        #endregion
    }


    /// <summary>
    /// Three-track form with a '%' third track; it overrides license number, birth date and
    /// expiration date to read '='-separated fields of track 2, and postal code to read the start
    /// of track 3.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2,
        Guid = "{ECD9C723-B41D-4CB7-B09F-F46B9DCC2C5B}")]
    internal sealed class AamvaStripe019_3T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Same split as AamvaStripe015_3T except that track 3 starts with '%'; the greedy
                // groups put the splits as late as the pattern allows.
                var m = Regex.Match(normalizedText, @"^(%.+)\?(;.+)\?(%.+)$", RegexOptions.Compiled);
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

        protected override void ParsePostalCode()
        {
            // Anchored to the start of track 3: '%' and two characters are skipped before 5 to 9
            // digits, and nine digits get a '-' after the fifth.
            var m = Regex.Match(_track3, @"^%.{2}(?<postalcode>\d{5,9})");
            if (m.Success)
            {
                var s = m.Groups["postalcode"].Value.Trim();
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

        protected override void ParseLicenseNumber()
        {
            // After ';' and six digits comes one separator; '[\D\W]' accepts any character that is
            // not a digit. Then 1 to 13 digits run up to '=', 12 characters are skipped, and up to
            // five more digits are appended: ';636000=12345678=123456789012345' gives '12345678' +
            // '345' = '12345678345'.
            var m = Regex.Match(_track2, @"^;\d{6}[\D\W](\d{1,13})=.{12}(\d{0,5})");
            if (m.Success)
            {
                var s = m.Groups[1].Value + m.Groups[2].Value;
                s = s.Trim();
                if (!string.IsNullOrEmpty(s))
                {
                    _fields.Add(AamvaFields.LicenseNumber, s);
                    return;
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }

        protected override void ParseBirthdate()
        {
            // Here the separator after the six digits must be '='. After the second '=' come two
            // skipped digits, 'emm', year, month and day; named groups are numbered 1 to 4 in
            // order, so Groups[4] is 'dd'.
            var m = Regex.Match(_track2, @"^;\d{6}=\d{1,13}=\d{2}(?<emm>\d{2})(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            if (m.Success)
            {
                DateTime dt;
                var yyyy = m.Groups["yyyy"].Value;
                var mm = m.Groups["mm"].Value;
                var emm = m.Groups["emm"].Value;
                var dd = m.Groups[4].Value;
                var s = yyyy + mm + dd;
                // A month above 12 is replaced by 'emm' when that is a valid month: with emm '12',
                // mm '13' and dd '05', the string uses '12' instead of '13'.
                if (int.Parse(mm) > 12 && int.Parse(emm) <= 12)
                    s = yyyy + emm + dd;
                // Only a string DateTimeExtension.TryParseExact accepts is stored; anything else
                // puts Birthdate on the failed list.
                if (DateTimeExtension.TryParseExact(s, "yyyyMMdd", null, DateTimeStyles.None, out dt))
                {
                    _fields.Add(AamvaFields.Birthdate, dt.ToString("yyyyMMdd"));
                    return;
                }
            }
            AddFailed(AamvaFields.Birthdate);
        }

        protected override void ParseExpirationDate()
        {
            // Reads expiry year and month, skips four digits, and takes a month and a day from the
            // places where ParseBirthdate reads its month and day.
            var m = Regex.Match(_track2, @"^;\d{6}=\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            if (m.Success)
            {
                DateTime dt;
                var yy = m.Groups[1].Value;
                var mm = m.Groups[2].Value;
                var birthMonth = m.Groups[3].Value;
                var dd = m.Groups[4].Value;
                var mmI = int.Parse(mm);
                // && binds tighter than ||, so the method returns without a failure entry when
                // month or year is 00, or when the month is above 12 and not 77, 88 or 99; '13'
                // stops here, while '88' goes on.
                if (int.Parse(mm) == 0 || int.Parse(yy) == 0 || mmI > 12 && (mmI != 77 && mmI != 88 && mmI != 99))
                    return;
                // The century comes from the current clock year, so yy '27' becomes that century's
                // two digits followed by '27'.
                var yyyy = (DateTime.Now.Year/100).ToString(CultureInfo.InvariantCulture) + yy;
                var s = string.Empty;
                switch (mm)
                {
                    case "77":
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    // 88 takes day 01 of the birth month in the expiry year and moves one month
                    // on: birth month '06' gives month 07, and '12' rolls into January of the next
                    // year.
                    case "88":
                        s = string.Concat(yyyy, birthMonth, "01");
                        if (DateTimeExtension.TryParseExact(s, "yyyyMMdd", null, DateTimeStyles.None, out dt))
                        {
                            dt = dt.AddMonths(1);
                            _fields.Add(AamvaFields.ExpirationDate, dt.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    // 99 uses the birth month and day in the expiry year, after passing the day
                    // through ValidateDaysInMonth for that month.
                    case "99":
                        dd = DateTimeExtension.ValidateDaysInMonth(yyyy, birthMonth, dd);

                        s = yyyy + birthMonth + dd;
                        if (DateTimeExtension.TryParseExact(s, "yyyyMMdd", null, DateTimeStyles.None, out dt))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, dt.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    default:
                        dd = DateTimeExtension.ValidateDaysInMonth(yyyy, mm, dd);

                        s = yyyy + mm + dd;
                        if (DateTimeExtension.TryParseExact(s, "yyyyMMdd", null, DateTimeStyles.None, out dt))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, dt.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                }
            }
            AddFailed(AamvaFields.ExpirationDate);
        }

        #endregion
    }

    /// <summary>
    /// Same '?' split as AamvaStripe019_3T, but track 2 carries an extra character after ';' that
    /// is removed before validation, and every field step comes from the base class.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000 AR", Priority = 2,
        Guid = "{63D25EC2-A3E7-41FE-BACA-809FC2FF36C9}")]
    internal sealed class AamvaStripe0110_3T : AamvaStipeBase, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                var m = Regex.Match(normalizedText, @"^(%.+)\?(;.+)\?(%.+)$", RegexOptions.Compiled);
                if (m.Success)
                {
                    _track1 = m.Groups[1].Value;
                    // Drops ';' and the extra character, then restores ';': ';X636...' becomes
                    // ';636...'. Group 2 has at least two characters, so Substring(2) at worst
                    // gives an empty string, which the length check in ValidateFormat rejects.
                    _track2 = ";" + m.Groups[2].Value.Substring(2);
                    _track3 = m.Groups[3].Value;
                }
                else
                    return null;

                if (!ValidateFormat(new string[] { _track1, _track2, _track3 }))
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
        /// Runs on the rebuilt track 2, so the '636' prefix sits at index 1, one place earlier than
        /// in AamvaStripe018_3T, which validates before rebuilding; four characters cover
        /// Substring(1, 3).
        /// </summary>
        protected override bool ValidateFormat(string[] tracks)
        {
            if (tracks.Length < 3 || tracks[1].Length < 4)
                return false;

            if (tracks[1][0] != ';')
                return false;

            if (tracks[1][1] != '6')
                return false;

            if (tracks[1].Substring(1, 3) != "636")
                return false;

            if (!Regex.Match(tracks[0], @"^%[A-Za-z]{2}").Success)
                return false;

            if (Regex.Match(tracks[0], @"^%B\d").Success)
                return false;


            return true;
        }

        #endregion
    }
}
