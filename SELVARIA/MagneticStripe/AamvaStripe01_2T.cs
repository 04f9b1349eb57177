/*
 * Handles a two-track stripe given as separate lines, with no track 3. Lines of one character or
 * fewer are dropped and at least two must remain. ValidateFormat must then accept them. Only the
 * fields these two tracks can supply are parsed, and exceptions from any step, validation
 * included, end in null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2, Guid = "{4017DE15-34C9-4e00-9D0B-EF8AE629B4D6}")]
    internal sealed class AamvaStripe01_2T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                var splitedText = Regex.Split(normalizedText, @"\r\n|\n\n|\r|\n")
                    .Where(s => s.Length > 1).Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))).ToArray();
                // ValidateFormat runs inside the try, so a track 2 too short for Substring also
                // ends in the catch and a null result.
                if (splitedText.Length < 2 || !ValidateFormat(splitedText))
                {
                    return null;
                }

                _track1 = splitedText[0];
                _track2 = splitedText[1];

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

            // Track 1 must begin with '%' followed by two letters, such as '%CA', which the
            // three-track parsers do not require.
            if (!Regex.Match(tracks[0], @"^%[A-Za-z]{2}").Success)
            {
                return false;
            }
            
            // just in case
            if (Regex.Match(tracks[0], @"^%B\d").Success)
            {
                return false;
            }

            return true;
        }
    }
}
