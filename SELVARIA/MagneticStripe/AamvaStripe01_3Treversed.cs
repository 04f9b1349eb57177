/*
 * Handles three-track text given as lines in reverse order, where the first line is track 3 and
 * the third is track 1. ValidateFormat checks the lines as scanned, looking for the ';636' track 2
 * in the middle and the '%' plus two letters of track 1 on the third line. Only then are the
 * tracks put back in their proper order for the usual parse steps, and any exception yields null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2, Guid = "{D41A226D-F666-445f-BFC0-A0BCEE0841E8}")]
    internal sealed class AamvaStripe01_3Treversed : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                var splitedText = Regex.Split(normalizedText, @"\r\n|\n\n|\r|\n")
                    .Where(s => s.Length > 1).Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))).ToArray();
                if (!ValidateFormat(splitedText))
                {
                    return null;
                }

                // Only the first three lines are used; any further line is ignored.
                _track1 = splitedText[2];
                _track2 = splitedText[1];
                _track3 = splitedText[0];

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
            // Checked first so input of fewer than three lines or a short track 2 is rejected
            // rather than throwing.
            if (tracks.Length < 3 || tracks[1].Length < 4)
            {
                return false;
            }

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

            // tracks[2] is track 1 here, because the lines are still in scanned order.
            if (!Regex.Match(tracks[2], @"^%[A-Za-z]{2}").Success)
            {
                return false;
            }

            // just in case
            if (Regex.Match(tracks[2], @"^%B\d").Success)
            {
                return false;
            }

            return true;
        }
    }
}
