/*
 * Splits stripe text at every '?' and takes the first three non-blank pieces, trimmed, as tracks 1
 * to 3, so the tracks may sit on one line or several. ValidateFormat requires track 2 to open with
 * ';636' and track 1 not to start with '%B' and a digit. The inherited steps then fill the fields
 * in order and CreateResult builds the result; any exception yields null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2, Guid = "{6515D66D-F65B-4c23-BA34-B94A42021227}")]
    internal sealed class AamvaStripe013_3T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                // Pieces made only of line breaks are dropped, so a newline after a '?' does not
                // count as a track; pieces after the third are ignored.
                var splitedText = Regex.Split(normalizedText, @"\?", RegexOptions.Compiled)
                    .Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))).ToArray();
                if (splitedText.Length >= 3)
                {
                    _track1 = splitedText[0].Trim();
                    _track2 = splitedText[1].Trim();
                    _track3 = splitedText[2].Trim();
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
            catch (Exception e)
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

            if (tracks[1].Substring(1, 3) != "636")
            {
                return false;
            }

            if (Regex.Match(tracks[0], @"^%B\d").Success)
            {
                return false;
            }

            return true;
        }
    }
}
