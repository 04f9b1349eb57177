/*
 * Handles three tracks given on separate lines in their normal order. Each line is trimmed of
 * spaces and double quotes, and lines of one character or fewer, or only whitespace, are dropped.
 * The inherited ValidateFormat decides whether the lines form a stripe, and lines after the third
 * are ignored. The parse steps then run in the same order as in the other three-track parsers, and
 * any exception yields null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1, Guid = "{9065C406-443A-4de5-A341-42DC0C1AFC21}")]
    internal sealed class AamvaStripe01_3T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();

            try
            {
                var splitedText = Regex.Split(normalizedText, @"\r\n|\n\n|\r|\n")
                    .Where(s => s.Length > 1).Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", "").Trim())).Select(t => t.Trim(' ', '"')).ToArray();
                // Fewer than three lines fails the base validation, which ends in a null result.
                if (!ValidateFormat(splitedText))
                {
                    return null;
                }

                // Tracks follow line order; AamvaStripe01_3Treversed reads these lines the other
                // way round.
                _track1 = splitedText[0];
                _track2 = splitedText[1];
                _track3 = splitedText[2];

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
    }
}
