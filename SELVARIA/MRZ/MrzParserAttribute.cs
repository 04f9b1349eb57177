/*
 * Tags an MRZ parser class with a description held as Version, a priority, a GUID string and an
 * optional country code and JC, and always reports ParserType.Mrz to IParserAttribute callers.
 */
using System;

namespace SELVARIA.MRZ
{
    /// <summary>
    /// Allowed once per class and not inherited by subclasses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class MrzParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        // This is a positional argument
        public MrzParserAttribute(string positionalString)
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
            get { return ParserType.Mrz; }
        }

        public string CountryCode { get; set; }

        public string JC { get; set; }
    }
}
