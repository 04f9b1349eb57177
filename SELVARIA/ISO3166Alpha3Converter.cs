/*
 * Maps country names to codes using a tab-separated resource that is read once in the static
 * constructor. Each line holds a code followed by one or more names for that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace SELVARIA
{
    public static class ISO3166Alpha3Converter
    {
        private static readonly Dictionary<string, string> _codes = new Dictionary<string, string>();

        static ISO3166Alpha3Converter()
        {

            foreach (string countryLine in CommonAccessCardResources.ISO3166codes.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pieces = countryLine.Split(new[] {'\t'});
                string code = pieces[0];

                // add each "alias" (for iso3166 5.1.1 not all are defined)
                for (int i = 1; i < pieces.Length; i++)
                {
                    string country = pieces[i];
                    // Names are stored upper-case. A name that appears twice in the resource makes
                    // Add throw during type initialization.
                    _codes.Add(country.ToUpper(), code);
                }
            }
        }

        public static string ToCode (string country)
        {
            string code;
            // Lookup ignores case. An unknown name returns an empty string, and a null country
            // throws.
            _codes.TryGetValue(country.ToUpper(), out code);
            return code ?? "";
        }

        public static bool IsValid (string code)
        {
            return _codes.ContainsValue(code);
        }

        public static string ToCountry (string countryCode)
        {
            // The reverse lookup scans every entry and returns the first name the dictionary
            // enumerates for that code, or an empty string if there is none.
            var country = _codes.FirstOrDefault(p => p.Value == countryCode);
            return country.Key ?? "";
        }
    }
}
