/*
 * Parses three-track stripe text in a marker-wrapped layout and reads most fields itself. Track 2
 * supplies the IIN, licence number, birth date and expiry date by position around its '='
 * separator. Track 3 supplies the postal code, class, restrictions, endorsements, gender and
 * physical traits at fixed offsets, and track 1 gives its leading jurisdiction code. Name, address
 * and city come from inherited steps. Each step adds its value to the shared field set or records
 * a failure, and CreateResult builds the result after all steps have run.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// Parses stripes wrapped as "{!|1...|!}{!|2...|!}{!|3...|!}"; the markers stand in for
    /// the track sentinels, so each track starts with its data (track 2 with the IIN).
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1, Guid = "{3D45BADE-FE3B-4c1e-B6AB-7EEA350B9B20}")]
    internal sealed class AamvaStripe012_3T : AamvaStipeBase, IParser
    {
        /// <summary>
        /// {!|1.+|!}{!|2.+|!}{!|3.+|!}
        /// </summary>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Each group takes only the text between '{!|n' and '|!}', so the fixed offsets
                // used below count from a track's first data character.
                var match = Regex.Match(normalizedText, @"\{\!\|1(.+)\|\!\}\{\!\|2(.+)\|\!\}\{\!\|3(.+)\|\!\}", RegexOptions.Compiled);
                if (match.Success)
                {
                    _track1 = match.Groups[1].Value;
                    _track2 = match.Groups[2].Value;
                    _track3 = match.Groups[3].Value;
                }
                else
                {
                    // not validated
                    return null;
                }

                if (!ValidateFormat(new[] { _track1, _track2, _track3 }))
                {
                    return null;
                }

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
            catch (System.Exception e)
            {
                Error(System.Diagnostics.Debug.IndentLevel, e);
                return null;
            }
        }

        protected override void ParseExpirationDate()
        {
            // Track 2 holds the 6-digit IIN, 1 to 13 digits and '='. After that come the expiry as
            // YYMM, four birth-year digits (skipped here) and the birth month and day. For
            // example, '=2412' followed by the birth digits gives year digits 24 and expiry month
            // 12.
            var m = Regex.Match(_track2, @"^\d{6}\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            if (m.Success)
            {
                string existsYear = m.Groups[1].Value;
                string expiryMonth = m.Groups[2].Value;
                string birthMonth = m.Groups[3].Value;
                string birthDay = m.Groups[4].Value;
                int mm = int.Parse(expiryMonth);
                // A zero month or year, or a month above 12 other than the codes 77, 88 and 99,
                // ends the step with no field and no failure recorded.
                if (int.Parse(expiryMonth) == 0 || int.Parse(existsYear) == 0 || (mm > 12 && mm != 77 && mm != 88 && mm != 99))
                {
                    return;
                }

                // Only two year digits are stored, so the current century (the year divided by
                // 100) is put in front, turning '24' into '2024'.
                int cc = (DateTime.Now.Year) / 100;
                existsYear = cc + existsYear;

                switch (expiryMonth)
                {
                    case "77": // expiration date does not exist
                        // DateTime.MaxValue formats as 99991231, so callers see a far-future date
                        // instead of a missing field.
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    case "88": // expiration date and day are not available.  expiration = existsYear + existsMM + existsDD + 1 month
                        DateTime value;
                        // Code 88 uses the first day of the birth month in the expiry year plus
                        // one month. Birth month 05 gives the first of 06, and birth month 12
                        // rolls into January of the next year.
                        if (DateTimeExtension.TryParseExact(existsYear + birthMonth + "01", "yyyyMMdd", null, DateTimeStyles.None, out value))
                        {
                            value = value.AddMonths(1);
                            _fields.Add(AamvaFields.ExpirationDate, value.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    case "99": // expiration day is not available, use exists day.
                        // Code 99 uses the birth month and day in the expiry year; the day is
                        // replaced by what ValidateDaysInMonth returns.
                        birthDay = DateTimeExtension.ValidateDaysInMonth(existsYear, birthMonth, birthDay);

                        if (DateTimeExtension.TryParseExact(existsYear + birthMonth + birthDay, "yyyyMMdd", null, DateTimeStyles.None, out value))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, value.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    default: // normal exp date parse.
                        // The normal case pairs the expiry month with the birth day as the expiry
                        // day.
                        birthDay = DateTimeExtension.ValidateDaysInMonth(existsYear, expiryMonth, birthDay);

                        if (DateTimeExtension.TryParseExact(existsYear + expiryMonth + birthDay, "yyyyMMdd", null, DateTimeStyles.None, out value))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, value.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                }
            }

            // Reached when the pattern fails or the assembled date does not parse.
            AddFailed(AamvaFields.ExpirationDate);
        }

        protected override bool ValidateFormat(string[] tracks)
        {
            // There is no sentinel here, so the IIN prefix 636 starts at index 0.
            if (tracks[1][0] != '6')
            {
                return false;
            }

            if (tracks[1].Substring(0, 3) != "636")
            {
                return false;
            }

            if (Regex.Match(tracks[0], @"^%B\d").Success)
            {
                return false;
            }

            return true;
        }

        protected override void ParsePostalCode()
        {
            // Two leading characters come before an 11-character postal field of capitals, digits
            // and whitespace. Padding is trimmed, and an all-blank field counts as a failure.
            var m = Regex.Match(_track3, @"^.{2}([A-Z0-9\s]{11})");

            if (m.Success)
            {
                var reuslt = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(reuslt))
                {
                    _fields.Add(AamvaFields.MailingPostalCode, reuslt);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingPostalCode);
        }

        protected override void ParseGender()
        {
            // The length guards keep Substring in range, so a short track 3 records a failure
            // instead of throwing.
            if (_track3.Length >= 30)
            {
                var result = _track3.Substring(29, 1).Trim();

                if (!string.IsNullOrEmpty(result) && ValidateGender(result))
                {
                    _fields.Add(AamvaFields.Gender, result);
                    return;
                }
            }

            AddFailed(AamvaFields.Gender);
        }

        protected override void ParseHeight()
        {
            // Height, weight, hair colour and eye colour are optional. When one is short or fails
            // validation, nothing is added and no failure is recorded.
            if (_track3.Length >= 33)
            {
                var result = _track3.Substring(30, 3).Trim();
                if (!string.IsNullOrEmpty(result) && ValidateHeigth(result))
                {
                    _fields.Add(AamvaFields.HeightFT, result);
                    return;
                }
            }
        }

        protected override void ParseWeight()
        {
            if (_track3.Length >= 36)
            {
                var reuslt = _track3.Substring(33, 3).Trim();
                if (!string.IsNullOrEmpty(reuslt) && ValidateWeight(reuslt))
                {
                    _fields.Add(AamvaFields.WeightLBS, reuslt);
                    return;
                }
            }
        }

        protected override void ParseEyeColor()
        {
            if (_track3.Length >= 42)
            {
                var result = _track3.Substring(39, 3).Trim();
                if (!string.IsNullOrEmpty(result) && ValidateEyeColor(result))
                {
                    _fields.Add(AamvaFields.EyeColor, result);
                    return;
                }
            }
        }

        protected override void ParseHairColor()
        {
            if (_track3.Length >= 39)
            {
                var reuslt = _track3.Substring(36, 3).Trim();
                if (!string.IsNullOrEmpty(reuslt) && ValidateHairColor(reuslt))
                {
                    _fields.Add(AamvaFields.HairColor, reuslt);
                    return;
                }
            }
        }

        protected override void ParseEndorsements()
        {
            if (_track3.Length >= 29)
            {
                var result = _track3.Substring(25, 4).Trim();
                if (!string.IsNullOrEmpty(result))
                {
                    _fields.Add(AamvaFields.EndorsementsCode, result);
                    return;
                }
            }

            AddFailed(AamvaFields.EndorsementsCode);
        }

        protected override void ParseClass()
        {
            if (_track3.Length >= 15)
            {
                // Track 3 offsets are 2 to 12 postal code, 13 to 14 class, 15 to 24 restrictions,
                // 25 to 28 endorsements, 29 gender, 30 to 32 height, 33 to 35 weight, 36 to 38
                // hair and 39 to 41 eyes.
                var result = _track3.Substring(13, 2).Trim();
                if (!string.IsNullOrEmpty(result))
                {
                    _fields.Add(AamvaFields.ClassificationCode, result);
                    return;
                }
            }

            AddFailed(AamvaFields.ClassificationCode);
        }

        protected override void ParseRestrictions()
        {
            if (_track3.Length >= 25)
            {
                var result = _track3.Substring(15, 10).Trim();
                if (!string.IsNullOrEmpty(result))
                {
                    _fields.Add(AamvaFields.RestrictionCode, result);
                    return;
                }
            }

            AddFailed(AamvaFields.RestrictionCode);
        }

        protected override void ParseLicenseNumber()
        {
            // The number is the digits between the IIN and '=', plus up to five digits after the
            // 12 date characters. For example, 636001, 1234567, '=', 12 date digits and then 89
            // give 123456789.
            var m = Regex.Match(_track2, @"^\d{6}(\d{1,13})=.{12}(\d{0,5})");
            if (m.Success)
            {
                var reuslt = (m.Groups[1].Value + m.Groups[2].Value).Trim();
                if (!string.IsNullOrEmpty(reuslt))
                {
                    _fields.Add(AamvaFields.LicenseNumber, reuslt);
                    return;
                }
            }
            
            AddFailed(AamvaFields.LicenseNumber);
        }

        protected override void ParseIIN()
        {
            // The IIN is the first six digits, taken only when 1 to 13 digits and '=' follow.
            var m = Regex.Match(_track2, @"^(\d{6})\d{1,13}=");
            if (m.Success)
            {
                var reuslt = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(reuslt))
                {
                    _fields.Add(AamvaFields.IIN, reuslt);
                    return;
                }
            }
            AddFailed(AamvaFields.IIN);
        }

        protected override void ParseBirthdate()
        {
            var match = Regex.Match(_track2, @"^\d{6}\d{1,13}=\d{2}(?<emm>\d{2})(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                DateTime result;
                var year = match.Groups["yyyy"].Value;
                var month = match.Groups["mm"].Value;
                var expMonth = match.Groups["emm"].Value;
                var day = match.Groups[4].Value;
                var dateText = year + month + day;
                // A birth month above 12 with a valid expiry month takes the expiry month instead,
                // so mm 13 with emm 05 gives month 05. Group 4 is dd, because all groups are named
                // and numbered in order.
                if (int.Parse(month) > 12 && int.Parse(expMonth) <= 12)
                {
                    dateText = year + expMonth + day;
                }

                if (DateTimeExtension.TryParseExact(dateText, "yyyyMMdd", null, DateTimeStyles.None, out result))
                {
                    _fields.Add(AamvaFields.Birthdate, result.ToString("yyyyMMdd"));
                    return;
                }
            }
            else
            {
                // Only a failed pattern records a failure; a matched but unparsable date adds
                // neither a value nor a failure.
                AddFailed(AamvaFields.Birthdate);
            }
        }

        protected override void ParseJurisdictionCode()
        {
            // With no '%' sentinel here, the first two word characters of track 1 are the
            // jurisdiction code.
            var m = Regex.Match(_track1, @"^(\w{2})");
            if (m.Success)
            {
                var reuslt = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(reuslt))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, reuslt);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingJurisdictionCode);
        }

    }
}
