/*
 * Marks a class as the health-card parser of one version, with a priority, Guid, country code and
 * JC that callers may set. Only the version comes through the constructor, and ParserType always
 * returns HealthCard.
 */
using System;

namespace SELVARIA.HealthCard
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class HealthCardParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        public HealthCardParserAttribute(string version)
        {
            _version = version;
        }

        public string Version
        {
            get { return _version; }
        }

        public int Priority { get; set; }

        public string Guid { get; set; }

        public ParserType ParserType
        {
            get { return ParserType.HealthCard; }
        }

        public string CountryCode { get; set; }

        public string JC { get; set; }
    }
}
