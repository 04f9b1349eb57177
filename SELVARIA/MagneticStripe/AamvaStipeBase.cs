/*
 * Shared parsing core for magnetic-stripe identity cards: a subclass calls Init, copies track text
 * into _track1, _track2 or _track3, checks ValidateFormat, runs a subset of the Parse methods and
 * ends with CreateResult. Each Parse method runs one regular expression over one track and, on
 * success, adds one normalized value to _fields under an AamvaFields key. Track 2 feeds IIN,
 * licence number and dates; track 1 feeds jurisdiction, city, name and address; track 3 feeds the
 * postal code and the fixed-width physical fields. Some parsers record their key in _failed when
 * nothing usable is found, while height, weight, colours, endorsements and restrictions are just
 * left out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    internal abstract class AamvaStipeBase
    {
        protected string _track1 = string.Empty;
        protected string _track2 = string.Empty;
        protected string _track3 = string.Empty;
        /// <summary>
        /// Keys of fields whose parser found nothing usable; CreateResult returns them as the
        /// failed list, apart from the keys present in _fields.
        /// </summary>
        protected List<string> _failed;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each Parse method may run only once between
        /// calls to Init; a second run throws ArgumentException, which the subclasses' Parse
        /// catches and turns into null.
        /// </summary>
        protected Dictionary<string, string> _fields;
        /// <summary>
        /// Shift added to the fixed-part start index of class, restrictions, endorsements, height,
        /// weight, hair and eye colour, but not gender; as a field it starts at 0.
        /// </summary>
        protected int _offset;

        protected static void Error(int indent, Exception ex)
        {
            Debug.IndentLevel = indent;
        }
        /// <summary>
        /// Must run before any Parse method: it replaces both collections, so a reused instance
        /// starts each card with no fields and no failures.
        /// </summary>
        protected virtual void Init()
        {
            _fields = new Dictionary<string, string>();
            _failed = new List<string>();
        }
        protected virtual void AddFailed(string field)
        {
            _failed.Add(field);
        }
        /// <summary>
        /// Accepts only an array of at least three entries whose tracks[1] starts with ";636" and
        /// whose tracks[0] starts with "%" plus two letters; the length test comes first so a track
        /// 2 under four characters returns false instead of indexing past its end.
        /// </summary>
        protected virtual bool ValidateFormat(string[] tracks)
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
        protected virtual void ParseName()
        {
            // Takes the first match in track 1 of a leading run of 2 to 15 characters, optional
            // carets, then a name of up to 35 letters, digits, spaces or listed punctuation; the
            // trimmed name group becomes Name, and no match or a blank name marks it failed.
            var match = Regex.Match(_track1, @"[\w\s-/\\]{2,15}\^*"
                + @"(?<name>[-a-zA-Z0-9,\$\s'\.\\/]{1,35})\^*?");
            if (match.Success)
            {
                var name = match.Groups["name"].Value.Trim();
                if (!string.IsNullOrEmpty(name))
                {
                    _fields.Add(AamvaFields.Name, name);
                    return;
                }
            }
            AddFailed(AamvaFields.Name);
        }
        /// <summary>
        /// Fills last, first and middle name from names[0], names[1] and names[2], turning each run
        /// of characters other than word characters and hyphens into one space, so "O'NEIL" becomes
        /// "O NEIL"; a missing last or first name is marked failed, a missing middle name is not.
        /// </summary>
        protected void ExtractNames(string[] names)
        {
            if (names.Length > 0)
                _fields.Add(AamvaFields.LastName, Regex.Replace(names[0], @"[^-\w]+", " "));
            else
                AddFailed(AamvaFields.LastName);

            if (names.Length > 1)
                _fields.Add(AamvaFields.FirstName, Regex.Replace(names[1], @"[^-\w]+", " "));
            else
                AddFailed(AamvaFields.FirstName);

            if (names.Length > 2)
            {
                _fields.Add(AamvaFields.MiddleName, Regex.Replace(names[2], @"[^-\w]+", " "));
            }
        }
        protected virtual void ParseExpirationDate()
        {
            // After ";", six IIN digits, 1 to 13 number digits and "=", come the expiration year
            // pair (group 1), the month code (group 2), four skipped digits, and the pairs held in
            // birthMonth (group 3) and day (group 4).
            var m = Regex.Match(_track2, @"^;\d{6}\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            if (m.Success)
            {
                var year = m.Groups[1].Value;
                var month = m.Groups[2].Value;
                var birthMonth = m.Groups[3].Value;
                var day = m.Groups[4].Value;
                
                // Prefixes the current century, so during the 2000s the pair "25" becomes "2025".
                year = (DateTime.Now.Year / 100).ToString(System.Globalization.CultureInfo.InvariantCulture) + year;
                var monthInt = int.Parse(month);
                // A month code of 00, or above 12 other than 77, 88 and 99, returns with no value
                // and without adding to _failed.
                if (int.Parse(month) == 0 || int.Parse(year) == 0 || (monthInt > 12 &&
                    monthInt != 77 && monthInt != 88 && monthInt != 99)) 
                    return; // silence fail
                
                switch (month)
                {
                    case "77":
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    // Builds the first day of the birthMonth pair in the expiration year and moves
                    // one month on: year 2025 with pair 03 gives 20250301, stored as "20250401".
                    case "88":
                        DateTime expd1;
                        if (DateTimeExtension.TryParseExact(year + birthMonth + "01", "yyyyMMdd",
                                null, System.Globalization.DateTimeStyles.None, out expd1))
                        {
                            expd1 = expd1.AddMonths(1);
                            _fields.Add(AamvaFields.ExpirationDate, expd1.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    // Takes the month from the birthMonth pair and the day from the last pair,
                    // with the day passed through ValidateDaysInMonth before parsing.
                    case "99":
                        day = DateTimeExtension.ValidateDaysInMonth(year, birthMonth, day);
                        DateTime expd2;
                        if (DateTimeExtension.TryParseExact(year + birthMonth + day, "yyyyMMdd",
                                null, System.Globalization.DateTimeStyles.None, out expd2))
                        {
                            _fields.Add(AamvaFields.ExpirationDate, expd2.ToString("yyyyMMdd"));
                            return;
                        }
                        break;
                    // An ordinary month code: "=250619900315" has year 25, month 06 and day pair
                    // 15, giving "20250615".
                    default:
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
            // Reached when the track does not match or the built date does not parse.
            AddFailed(AamvaFields.ExpirationDate);
        }
        protected virtual void ParseAddress()
        {
            // Splits track 1 into a two-character jurisdiction, a 2 to 13 character city, carets,
            // a name of up to 35 characters, carets and an optional address; when the address
            // group takes no part its value is empty and the field is marked failed.
            var m = Regex.Match(_track1, @"(?<jc>\w{2})(?<city>[-\w\s'\./\\]{2,13})"
                + @"\^*(?<name>[-a-zA-Z0-9,\$\s\.']{1,35})\^*"
                + @"(?<address>[-a-zA-Z0-9,#\$\s\\/\.']{1,})?");  
            if (m.Success)
            {
                var address = m.Groups["address"].Value.Trim();
                // Each run of characters other than word characters, hyphens, slashes,
                // backslashes, dots and apostrophes becomes one space, so "12 MAIN ST, APT 3"
                // becomes "12 MAIN ST APT 3".
                address = Regex.Replace(address, @"[^-\w\\/.']+", " ");
                if (!string.IsNullOrEmpty(address))
                {
                    _fields.Add(AamvaFields.MailingAddress, address);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingAddress);
        }
        /// <summary>
        /// The greedy ".*" picks the last "+", "%" or "#" with at least 14 characters after it; 13
        /// are skipped. Fixed part: class 0-1, restrictions 2-11, endorsements 12-15, gender 16,
        /// height 17-19, weight 20-22, hair 23-25, eye 26-28. A part shorter than start plus width
        /// leaves that field out.
        /// </summary>
        protected virtual void ParseGender()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                if (fixedFieldsTrack.Length > 16)
                {
                    // Gender sits at a fixed index of 16 and, unlike the other fixed fields, does
                    // not add _offset.
                    var gender = fixedFieldsTrack.Substring(16, 1).Trim();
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
        /// The validators match anywhere in the string; the height, weight and colour callers pass
        /// slices of at most three characters, so the three-character patterns must cover the whole
        /// slice.
        /// </summary>
        protected virtual bool ValidateGender(string gender)
        {
            return Regex.Match(gender, @"m|M|f|F|1|2").Success;
        }
        protected virtual bool ValidateHeigth(string height)
        {
            return Regex.Match(height, @"[\s\d]\d\d").Success;
        }
        protected virtual bool ValidateWeight(string weight)
        {
            return Regex.Match(weight, @"[\s\d]\d\d").Success;
        }
        protected virtual bool ValidateHairColor(string colorCode)
        {
            return Regex.Match(colorCode, @"[A-Za-z]{3}").Success;
        }
        protected virtual bool ValidateEyeColor(string colorCode)
        {
            return Regex.Match(colorCode, @"[A-Za-z]{3}").Success;
        }
        /// <summary>
        /// Reads three untrimmed characters at 17 plus _offset in the fixed part; a short part or
        /// invalid height adds nothing and marks no failure.
        /// </summary>
        protected virtual void ParseHeight()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 17 + _offset;
                if (fixedFieldsTrack.Length >= indx + 3)
                {
                    var height = fixedFieldsTrack.Substring(indx, 3);
                    if (!string.IsNullOrEmpty(height) && ValidateHeigth(height))
                    {                               
                        // A leading 1 or 2 is taken as centimetres, anything else as feet and
                        // inches: "175" goes to HeightCM, "510" and " 72" to HeightFT.
                        _fields.Add(Regex.Match(height, @"^[12]").Success ? 
                                    AamvaFields.HeightCM : AamvaFields.HeightFT, height);
                    }
                }
            }            
        }
        protected virtual void ParseWeight()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 20 + _offset;
                if (fixedFieldsTrack.Length >= indx + 3)
                {
                    var weight = fixedFieldsTrack.Substring(indx, 3);
                    if (!string.IsNullOrEmpty(weight) && ValidateWeight(weight))
                    {
                        int w;
                        // Values over 100 are pounds, the rest kilograms: "180" goes to WeightLBS,
                        // while "075" and " 95" go to WeightKG, since int.TryParse accepts the
                        // leading space.
                        if (int.TryParse(weight, out w) && w > 100)
                            _fields.Add(AamvaFields.WeightLBS, weight);
                        else
                            _fields.Add(AamvaFields.WeightKG, weight);                        
                    }
                }
            }
        }
        /// <summary>
        /// Eye colour is read at 26 plus _offset and hair colour, below, at 23 plus _offset; after
        /// trimming, only a three-letter code passes the validator, and nothing is marked failed.
        /// </summary>
        protected virtual void ParseEyeColor()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 26 + _offset;
                if (fixedFieldsTrack.Length >= indx + 3)
                {
                    var eyeColor = fixedFieldsTrack.Substring(indx, 3).Trim();
                    if (!string.IsNullOrEmpty(eyeColor) && ValidateEyeColor(eyeColor))
                    {
                        _fields.Add(AamvaFields.EyeColor, eyeColor);
                    }
                }
            }
        }
        protected virtual void ParseHairColor()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 23 + _offset;
                if (fixedFieldsTrack.Length >= indx + 3)
                {
                    var hairColor = fixedFieldsTrack.Substring(indx, 3).Trim();
                    if (!string.IsNullOrEmpty(hairColor) && ValidateHairColor(hairColor))
                    {
                        _fields.Add(AamvaFields.HairColor, hairColor);
                    }
                }
            }
        }
        /// <summary>
        /// Endorsements take four characters at 12 plus _offset and restrictions ten at 2 plus
        /// _offset; each is trimmed, stored when not blank, and never marked failed.
        /// </summary>
        protected virtual void ParseEndorsements()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 12 + _offset;
                if (fixedFieldsTrack.Length >= indx + 4)
                {
                    var endCodes = fixedFieldsTrack.Substring(indx, 4).Trim();
                    if (!string.IsNullOrEmpty(endCodes))
                    {
                        _fields.Add(AamvaFields.EndorsementsCode, endCodes);
                    }
                }
            }
        }
        protected virtual void ParseRestrictions()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 2 + _offset;
                if (fixedFieldsTrack.Length >= indx + 10)
                {
                    var resCodes = fixedFieldsTrack.Substring(indx, 10).Trim();
                    if (!string.IsNullOrEmpty(resCodes))
                    {
                        _fields.Add(AamvaFields.RestrictionCode, resCodes);
                    }
                }
            }
        }
        /// <summary>
        /// Class is the first two characters of the fixed part, shifted by _offset, and is marked
        /// failed when the part is too short or the slice is blank.
        /// </summary>
        protected virtual void ParseClass()
        {
            var m = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (m.Success)
            {
                var fixedFieldsTrack = m.Groups["fixed"].Value;
                var indx = 0 + _offset;
                if (fixedFieldsTrack.Length >= indx + 2)
                {
                    var cls = fixedFieldsTrack.Substring(indx, 2).Trim();
                    if (!string.IsNullOrEmpty(cls))
                    {
                        _fields.Add(AamvaFields.ClassificationCode, cls);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.ClassificationCode);
        }
        protected virtual void ParseLicenseNumber()
        {
            // Joins the 1 to 13 digits after the IIN with up to five overflow digits found 12
            // characters past "=": ";6360231234567=25061990031589" gives "1234567" plus "89", that
            // is "123456789".
            var m = Regex.Match(_track2, @"^;\d{6}(\d{1,13})=.{12}(\d{0,5})");
            if (m.Success)
            {
                var lic = (m.Groups[1].Value + m.Groups[2].Value).Trim();
                if (!string.IsNullOrEmpty(lic))
                {
                    _fields.Add(AamvaFields.LicenseNumber, lic);
                    return;
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }
        protected virtual void ParseIIN()
        {
            // The six digits right after ";", such as "636023" from ";6360231234567=".
            var m = Regex.Match(_track2, @"^;(\d{6})\d{1,13}=");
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
        protected virtual void ParsePostalCode()
        {
            // Takes 4 to 11 uppercase letters, digits or spaces starting two characters after the
            // first "+", "%" or "#" in track 3 that lets the pattern match.
            var m = Regex.Match(_track3, @"[+%#].{2}([A-Z0-9\s]{4,11})");
            if (m.Success)
            {
                string ps_code = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(ps_code))
                {
                    // Six characters get a space after the third ("A1B2C3" becomes "A1B 2C3") and
                    // nine a hyphen after the fifth ("123456789" becomes "12345-6789"); the space
                    // makes a six-character code seven long, so the second test cannot also fire.
                    if (ps_code.Length == 6) ps_code = ps_code.Insert(3, " ");
                    if (ps_code.Length == 9) ps_code = ps_code.Insert(5, "-");
                    
                    _fields.Add(AamvaFields.MailingPostalCode, ps_code);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }
        protected virtual void ParseCity()
        {
            // Takes two word characters and then up to 13 city characters; in "%XXANYTOWN^" the
            // "%" is skipped, "XX" is consumed and the city is "ANYTOWN", ending at the caret, and
            // a longer city is cut to 13 characters.
            var m = Regex.Match(_track1, @"\w{2}([-\w\s'./\\]{1,13})\^*");
            if (m.Success)
            {
                // Edge punctuation, spaces and tabs are stripped before the blank test, then inner
                // runs of characters other than word characters, hyphens and slashes become one
                // space, so "ST. PAUL" becomes "ST PAUL".
                var city = m.Groups[1].Value.Trim('-', '.', '\'', '/', '\\', ' ', '\t', '$', '^', '?');
                if (!string.IsNullOrEmpty(city))
                {
                    city = Regex.Replace(city, @"[^-\w/\\]+", " ");
                    _fields.Add(AamvaFields.MailingCity, city);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingCity);
        }
        protected virtual void ParseJurisdictionCode()
        {
            var m = Regex.Match(_track1, @"^%(\w{2})");
            if (m.Success)
            {
                string jc = m.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(jc))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, jc);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingJurisdictionCode);
        }
        protected virtual void ParseBirthdate()
        {
            // After "=", skips the expiration year pair, keeps the expiration month as emm, then
            // reads the eight-digit birth date as yyyy, mm and dd.
            var m = Regex.Match(_track2, @"^;\d{6}\d{1,13}=\d{2}(?<emm>\d{2})"
                + @"(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            if (m.Success)
            {
                DateTime dateOfBirthDateTime;
                var year = m.Groups["yyyy"].Value;
                var month = m.Groups["mm"].Value;
                var em_mm = m.Groups["emm"].Value;
                var day = m.Groups["dd"].Value;
                var dateofbirth = year + month + day;
                // A birth-month pair over 12 is replaced by emm when emm is 12 or less: yyyy 1990,
                // mm 77, emm 06 and dd 15 give "19900615".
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

        /// <summary>
        /// The presenter receives the _fields dictionary itself, while the parsed keys and the
        /// failed names are copied into arrays.
        /// </summary>
        protected virtual ParserResult CreateResult()
        {
            var presenter = new IdentityCardPresenter(_fields);
            var ok = _fields.Keys.ToArray();
            var failed = _failed.ToArray();
            return new ParserResult(presenter, ok, failed);
        }
    }
}
