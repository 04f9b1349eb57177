/*
 * Registers a class as a country-specific parser, which CommonParser reads through reflection.
 * CountryCode goes to LicenseAnalyzer when this parser wins, and a tie in field count goes to the
 * lower Priority.
 */
using System;

namespace SELVARIA.CountrySpecial
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class CountrySpecialParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        public CountrySpecialParserAttribute(string positionalString)
        {
            _version = positionalString;
        }

        public string Version
        {
            get { return _version; }
        }

        public int Priority { get; set; }

        public string Guid { get; set; }

        public ParserType ParserType
        {
            // Fixed to CountrySpecial for every class carrying this attribute.
            get { return ParserType.CountrySpecial; }
        }

        public string CountryCode { get; set; }

        public string JC { get; set; }
    }
}
