/*
 * Parses a card whose track 1 and track 2 arrive run together on one line: Parse splits the text,
 * checks the track 2 prefix and the start of track 1, then fills licence number, name, address,
 * birth date, jurisdiction, city, IIN and expiration date through the base parsers. Text that does
 * not split or validate yields null, as does any exception inside Parse, including a repeated
 * field key.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2,
            Guid = "{008D85A7-EA17-4AC5-9D0C-96F12557AB5D}")]
    internal sealed class AamvaStripe011_2T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();
            try
            {
                // Track 1 runs from "%" to the last "?" that is directly followed by ";", and
                // track 2 from there to the end; "." does not match a line break, so a break
                // before the end stops the match.
                var match = Regex.Match(normalizedText, @"^(%.+\?)(;.+)$", RegexOptions.Compiled);
                if (match.Success)
                {
                    _track1 = match.Groups[1].Value;
                    _track2 = match.Groups[2].Value;
                }
                else
                    return null;
                if (!ValidateFormat(new string[] { _track1, _track2 })) return null;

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
            catch (Exception ex)
            {
                Error(Debug.IndentLevel, ex);
            }
            return null;
        }
        /// <summary>
        /// Overrides the base check because only two tracks are passed and the base needs three;
        /// with no length test, a track 2 of two or three characters makes Substring throw, and
        /// Parse returns null.
        /// </summary>
        protected override bool ValidateFormat(string[] tracks)
        {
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
    }
}
