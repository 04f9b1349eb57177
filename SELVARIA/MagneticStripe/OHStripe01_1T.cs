/*
 * Parses a single line that starts with "OH" and carries its card data after a "^": Parse keeps
 * that line as _track1 and runs every base parser, most of them overridden here to read from
 * _track1 instead of track 2 or track 3. After the "^" come six IIN digits, the number, "=",
 * twelve date characters, up to two digits, a postal code, and then a fixed part whose positions
 * differ from the base and ignore _offset. Jurisdiction is always "OH", and name, address and city
 * use the base track 1 parsers unchanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2,
                Guid = "{C6314828-E84B-4DEC-AD3D-59E0242E085F}")]
    internal sealed class OHStripe01_1T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();
            try
            {
                // Splits on CRLF, double LF, CR or LF and keeps only pieces longer than one
                // character, so stray single characters and empty pieces drop out.
                var tracks = Regex.Split(normalizedText, @"\r\n|\n\n|\r|\n")
                                  .Where(s => s.Length > 1)
                                  .Where(t => !string.IsNullOrEmpty(t.Replace("\r", "")
                                                                 .Replace("\n", "")))
                                  .ToArray();
                // Exactly one line must remain: two or more return null, and none makes
                // ValidateFormat index an empty array, which throws and ends in null through the
                // catch.
                if (tracks.Length > 1 || !ValidateFormat(tracks)) return null;
                _track1 = tracks[0];
                
                ParseLicenseNumber();
                ParseName();
                ParseAddress();
                ParseBirthdate();
                ParseJurisdictionCode();
                ParseCity();
                ParseIIN();                
                ParseExpirationDate();
                ParsePostalCode();
                ParseGender();
                ParseEndorsements();
                ParseRestrictions();
                ParseClass();
                ParseHeight();
                ParseWeight();
                ParseEyeColor();
                ParseHairColor();

                return CreateResult();
            }
            catch (Exception ex)
            {
                Error(Debug.IndentLevel, ex);
            }
            return null;
        }
        /// <summary>
        /// Only a case-sensitive "OH" at the start of the first line is checked.
        /// </summary>
        protected override bool ValidateFormat(string[] tracks)
        {
            if (tracks[0].StartsWith("OH"))
                return true;
            return false;
        }

        /// <summary>
        /// After "=" come two year digits and the month code, then four skipped digits, birthMonth
        /// and day. ParseBirthdate reads these last three as birth year, birth month and birth day.
        /// </summary>
        protected override void ParseExpirationDate()
        {
            // The pattern is searched after the "^" inside _track1 instead of at the start of a
            // track 2.
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            if (m.Success)
            {                
                var year = m.Groups[1].Value;
                var month = m.Groups[2].Value;
                var birthMonth = m.Groups[3].Value;
                var day = m.Groups[4].Value;
                var intm = int.Parse(month);

                // This test runs before the century prefix, so an expiration year of 00 also
                // returns here and, like a bad month code, leaves no failure entry.
                if (int.Parse(month) == 0 || int.Parse(year) == 0 || (intm > 12 &&
                    intm != 77 && intm !=88 && intm != 99)) return;

                // During the 2000s the pair "25" becomes "2025".
                year = (DateTime.Now.Year / 100).ToString() + year;
                switch (month)
                {
                    case "77":
                        // DateTime.MaxValue formats as "99991231".
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    case "88":
                        DateTime expd1;     
                        // Uses the year, the birthMonth pair as month and day 1, then moves the date
                        // one month on.
                        if (DateTimeExtension.TryParseExact(year + birthMonth + "01", "yyyyMMdd", 
                                null, System.Globalization.DateTimeStyles.None , out expd1))
                        {
                            expd1 = expd1.AddMonths(1);
                            _fields.Add(AamvaFields.ExpirationDate, expd1.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    case "99":
                        // Month code 99 takes the month from the birthMonth pair and the day from
                        // the last pair.
                        day = DateTimeExtension.ValidateDaysInMonth(year, birthMonth, day);
                        DateTime expd2;
                        if (DateTimeExtension.TryParseExact(year + birthMonth + day, "yyyyMMdd", 
                                null, System.Globalization.DateTimeStyles.None, out expd2))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, expd2.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    default:
                        // Ordinary months use the month pair and the day pair: year 25, month 06
                        // and day 15 give "20250615".
                        day = DateTimeExtension.ValidateDaysInMonth(year, month, day);
                        DateTime expd3;
                        if (DateTimeExtension.TryParseExact(year + month + day, "yyyyMMdd", 
                                null, System.Globalization.DateTimeStyles.None, out expd3))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, expd3.ToString("yyyyMMdd"));
                            return; 
                        }
                        break;
                }
            }
            // Reached when the line does not match or the built date does not parse; bad month
            // codes returned earlier and never get here.
            AddFailed(AamvaFields.ExpirationDate);
        }
        /// <summary>
        /// Gender is the single character at index 18 of the fixed part; a part of 18 characters or
        /// fewer, or a blank character, marks gender failed.
        /// </summary>
        protected override void ParseGender()
        {
            // Because \d+ is greedy, the fixed part begins at the first non-digit after the dates.
            // Offsets below: class 2, restrictions 4, endorsements 14, gender 18, height 19,
            // weight 22, hair 25, eye 28. A fixed part too short for a field
            // leaves that field out.
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length > 18)
                {
                    var gender = fixedFieldsTrack.Substring(18, 1).Trim();
                    if (!string.IsNullOrEmpty(gender))
                    {
                        _fields.Add(AamvaFields.Gender, gender);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.Gender);
        }
        /// <summary>
        /// Height is three characters at 19, trimmed, and always stored as HeightFT whatever its
        /// first digit; a short part or invalid value adds nothing and marks no failure.
        /// </summary>
        protected override void ParseHeight()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 22)
                {
                    var height = fixedFieldsTrack.Substring(19, 3).Trim();
                    if (!string.IsNullOrEmpty(height) && ValidateHeigth(height))
                    {
                        _fields.Add(AamvaFields.HeightFT, height);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Weight is three characters at 22, trimmed, needs a part of at least 25 characters, and
        /// is always stored as WeightLBS whatever its size.
        /// </summary>
        protected override void ParseWeight()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 25)
                {
                    var weight = fixedFieldsTrack.Substring(22, 3).Trim();
                    if (!string.IsNullOrEmpty(weight) && ValidateWeight(weight))
                    {
                        _fields.Add(AamvaFields.WeightLBS, weight);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Eye colour is three characters at 28 and needs a part of at least 31, while hair colour,
        /// below, reads 25 and needs 28; both must be three letters after trimming and are never
        /// marked failed.
        /// </summary>
        protected override void ParseEyeColor()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 31)
                {
                    var eyeColor = fixedFieldsTrack.Substring(28, 3).Trim();
                    if (!string.IsNullOrEmpty(eyeColor) && ValidateEyeColor(eyeColor))
                    {
                        _fields.Add(AamvaFields.EyeColor, eyeColor);
                        return;
                    }
                }
            }
        }
        protected override void ParseHairColor()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 28)
                {
                    var hairColor = fixedFieldsTrack.Substring(25, 3).Trim();
                    if (!string.IsNullOrEmpty(hairColor) && ValidateHairColor(hairColor))
                    {
                        _fields.Add(AamvaFields.HairColor, hairColor);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Endorsements take four characters at 14 and restrictions ten at 4; each is trimmed,
        /// stored when not blank, and otherwise skipped without a failure entry.
        /// </summary>
        protected override void ParseEndorsements()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 18)
                {
                    var endCodes = fixedFieldsTrack.Substring(14, 4).Trim();
                    if (!string.IsNullOrEmpty(endCodes))
                    {
                        _fields.Add(AamvaFields.EndorsementsCode, endCodes);
                        return;
                    }
                }
            }
        }
        protected override void ParseRestrictions()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 14)
                {
                    var resCodes = fixedFieldsTrack.Substring(4, 10).Trim();
                    if (!string.IsNullOrEmpty(resCodes))
                    {
                        _fields.Add(AamvaFields.RestrictionCode, resCodes);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Class is the two characters at 2, and apart from gender it is the only fixed field here
        /// marked failed when missing or blank.
        /// </summary>
        protected override void ParseClass()
        {
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length >= 4)
                {
                    var cls = fixedFieldsTrack.Substring(2, 2).Trim();
                    if (!string.IsNullOrEmpty(cls))
                    {
                        _fields.Add(AamvaFields.ClassificationCode, cls);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.ClassificationCode);
        }
        protected override void ParseLicenseNumber()
        {
            // Only the 1 to 13 digits between the six IIN digits and "=" form the licence number,
            // with no overflow digits added: "^6360231234567=" gives "1234567".
            var m = Regex.Match(_track1, @"\^\d{6}(\d{1,13})=.{12}(\d{0,2})");
            if (m.Success)
            {
                var lic = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(lic))
                {
                    _fields.Add(AamvaFields.LicenseNumber, lic);
                    return;
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }
        protected override void ParseIIN()
        {
            // The six digits right after "^", such as "636023".
            var m = Regex.Match(_track1, @"\^(\d{6})\d{1,13}=");
            if (m.Success)
            {
                string iin = m.Groups[1].Value;
                if (!string.IsNullOrEmpty(iin))
                {
                    _fields.Add(AamvaFields.IIN, iin);
                    return;
                }
            }
            AddFailed(AamvaFields.IIN);
        }
        protected override void ParsePostalCode()
        {
            // After the 12 date characters, up to two digits are skipped and then 5 to 9 digits
            // are taken, both greedily: "0112345" gives "12345", and "01123456789" gives
            // "123456789", stored as "12345-6789".
            var m = Regex.Match(_track1, @"\^\d{6}\d{1,13}=.{12}\d{0,2}"
                                + @"(?<postalCode>\d{5,9})");
            if (m.Success)
            {
                string ps_code = m.Groups["postalCode"].Value.Trim();
                if (!string.IsNullOrEmpty(ps_code))
                {
                    if (ps_code.Length == 9)
                    {
                        ps_code = ps_code.Insert(5, "-");
                    }

                    _fields.Add(AamvaFields.MailingPostalCode, ps_code);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }
        protected override void ParseJurisdictionCode()
        {
            // Once ValidateFormat has passed this is always "OH", since that check needs the same
            // prefix.
            if (_track1.StartsWith("OH"))
            {
                var jc = "OH";
                _fields.Add(AamvaFields.MailingJurisdictionCode, jc);
                return;
            }
            AddFailed(AamvaFields.MailingJurisdictionCode);
        }
        protected override void ParseBirthdate()
        {
            // Unlike the other overrides this pattern is not tied to "^", so the first run of 7 to
            // 19 digits followed by "=" anywhere in the line is used.
            var m = Regex.Match(_track1, @"\d{6}\d{1,13}=\d{2}(?<emm>\d{2})"
                + @"(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            if (m.Success)
            {
                DateTime dateOfBirthDateTime;
                var year = m.Groups["yyyy"].Value;
                var month = m.Groups["mm"].Value;
                var em_mm = m.Groups["emm"].Value;
                var day = m.Groups["dd"].Value;
                var dateofbirth = year + month + day;
                // A birth-month pair over 12 with an expiration month of 12 or less takes the
                // expiration month instead, as in the base parser.
                if (int.Parse(month) > 12 && int.Parse(em_mm) <= 12)
                {
                    dateofbirth = year + em_mm + day;
                }
                if (DateTimeExtension.TryParseExact(dateofbirth, "yyyyMMdd",
                    null, System.Globalization.DateTimeStyles.None,
                    out dateOfBirthDateTime))
                {
                    _fields.Add(AamvaFields.Birthdate, dateOfBirthDateTime.ToString("yyyyMMdd"));
                    return;
                }
            }
            AddFailed(AamvaFields.Birthdate);
        }
    }
}
