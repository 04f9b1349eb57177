/*
 * Tags a class as a magnetic stripe parser with a format version, a Priority and a Guid, and
 * always reports the AAMVA magnetic stripe parser type. CountryCode and JC are optional settable
 * properties.
 */
using System;

namespace SELVARIA.MagneticStripe
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class MagneticStripeParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        public MagneticStripeParserAttribute(string positionalString)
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
            get { return ParserType.AamvaMagneticStripe; }
        }

        public string CountryCode { get; set; }

        public string JC { get; set; }
    }
}
