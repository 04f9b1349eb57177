/*
 * Reads a three-track stripe written on one line as '%track1?;track2?%track3', with each track
 * keeping its leading sentinel. After the regex separates the tracks, ValidateFormat must accept
 * them. The inherited parse steps then fill the fields in the order shown, and CreateResult builds
 * the result. Any exception is passed to Error and the parser returns null, so a throw never
 * produces a partial result.
 */
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1, Guid = "{A9DBD346-0CF0-4eae-95A2-2222DC807DED}")]
    internal sealed class AamvaStripe011_3T : AamvaStipeBase, IParser
    {
        /// <summary>
        /// ^%.+\?;.+\?%.+$
        /// </summary>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                var match = Regex.Match(normalizedText, @"^(%.+)\?(;.+)\?(%.+)$", RegexOptions.Compiled);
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

        protected override bool ValidateFormat(string[] tracks)
        {
            if (tracks[1][0] != ';')
            {
                return false;
            }

            if (tracks[1][1] != '6')
            {
                return false;
            }

            // Track 2 must start with ';636'; Substring(1, 3) skips the ';' sentinel.
            if (tracks[1].Substring(1, 3) != "636")
            {
                return false;
            }

            // A track 1 starting with '%B' and a digit is turned away even when track 2 fits.
            if (Regex.Match(tracks[0], @"^%B\d").Success)
            {
                return false;
            }

            return true;
        }

        protected override void ParsePostalCode()
        {
            // Track 3 still starts with '%', so the postal code follows that sign and two more
            // characters. Five to nine digits are taken, and nine digits get a dash, so 123456789
            // becomes 12345-6789.
            var m = Regex.Match(_track3, @"^%.{2}(?<postalcode>\d{5,9})");

            if (m.Success)
            {
                var reuslt = m.Groups["postalcode"].Value.Trim();
                if (!string.IsNullOrEmpty(reuslt))
                {
                    if (reuslt.Length == 9)
                    {
                        reuslt = reuslt.Insert(5, "-");
                    }

                    _fields.Add(AamvaFields.MailingPostalCode, reuslt);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingPostalCode);
        }
    }
}
