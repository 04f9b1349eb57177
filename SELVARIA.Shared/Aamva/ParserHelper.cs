using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA;

namespace Aamva
{
    /// <summary>
    /// Country and jurisdiction lookups for codeline (MRZ) data, answered from the parser library's
    /// tables.
    /// </summary>
    public static class ParserHelper
    {
        /// <summary>
        /// The two-letter jurisdiction that the optional data names when it belongs to the issuing
        /// state, e.g. "MI" for a USA document whose optional data ends in MI; empty otherwise.
        /// </summary>
        public static string GetJurisdictionCode(string issuingState, string optionalData)
        {
            if (string.IsNullOrEmpty(issuingState) || string.IsNullOrEmpty(optionalData))
                return string.Empty;
            foreach (var piece in optionalData.Split(new[] { ' ', '<' }, StringSplitOptions.RemoveEmptyEntries).Reverse())
            {
                if (piece.Length < 2 || !char.IsLetter(piece[piece.Length - 1]) || !char.IsLetter(piece[piece.Length - 2]))
                    continue;
                var jc = piece.Substring(piece.Length - 2).ToUpperInvariant();
                var card = new IdentityCardPresenter(new Dictionary<string, string> { { "JC", jc } });
                if (card.CountryCode.Value == issuingState.Trim().ToUpperInvariant())
                    return jc;
            }
            return string.Empty;
        }

        /// <summary>The country name of an ISO 3166 alpha-3 code, or empty.</summary>
        public static string GetNameOfCountry(string code)
        {
            return string.IsNullOrEmpty(code) ? string.Empty : ISO3166Alpha3Converter.ToCountry(code.Trim().ToUpperInvariant());
        }
    }
}
