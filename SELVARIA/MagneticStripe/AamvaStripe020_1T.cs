/*
 * Parses a card that carries only track 2: the whole normalized text becomes _track2, is checked
 * only for a "6" as its second character, and is read for licence number, birth date, IIN and
 * expiration date. Here the licence number's overflow digits sit between two further "=" signs.
 * Text shorter than two characters throws inside Parse and ends in null.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 3,
            Guid = "{8838BE87-228A-40C3-A537-47F78549E794}")]
    internal sealed class AamvaStripe020_1T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Init();
            try
            {
                _track2 = normalizedText;
                // The three-entry array puts track 2 at tracks[1]; the null entries are never read
                // by the override.
                if (!ValidateFormat(new string[] { null, _track2, null })) return null;

                ParseLicenseNumber();
                ParseBirthdate();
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
        protected override bool ValidateFormat(string[] tracks)
        {
            if (tracks[1][1] != '6')
                return false;

            return true;
        }
        protected override void ParseLicenseNumber()
        {
            // The overflow digits between the second and third "=" go at the end: "1234567" with
            // "89" gives "123456789". Without a third "=" the licence number is marked failed.
            var m = Regex.Match(_track2, @"^;\d{6}(\d{1,13})=.{12}=(\d*)=");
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
    }
}
