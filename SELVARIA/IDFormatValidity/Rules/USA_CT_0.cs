/*
 * Checks CT licence numbers against the holder's birth month. The number must be exactly nine
 * digits and begin with a two-digit month code: the birth month in odd birth years, and the month
 * plus 12 in even ones.
 */
using System;
using System.Text.RegularExpressions;
using SELVARIA.Functional;
using SELVARIA.IDFormatValidity;

namespace SELVARIA.IDFormatValidity.Rules
{
    [IdFormatRule("CT", "USA")]
    class USA_CT_0 : ICheckIdFormat
    {
        public bool? Check(IAamvaDriverLicense card)
        {
            if (card == null)
            {
                return null;
            }

            var issuerBy = card.With(c => c.IssuedBy).Return(default(string));
            // Cards from other issuers give null so that this rule abstains.
            if (!"CT".Equals(issuerBy, StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }
            var birthDate = card.With(c => c.Birthdate).Return(default(DateTime?));
            var licNum = card.With(c => c.LicenseNumber).Return(default(string));
            if (!birthDate.HasValue || licNum == null)
            {
                return false;
            }
            var month = birthDate.Value.Month;
            // For example, March in an even birth year gives 15 and in an odd one gives 03; D2
            // pads single-digit months.
            var monthCode = (birthDate.Value.Year % 2 == 0 ? 12 + month : month).ToString("D2");

            var exp = $"^{monthCode}\\d{{7}}$";
            return Regex.Match(licNum, exp).Success;
        }
    }
}
