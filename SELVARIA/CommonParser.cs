using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELVARIA.Functional;

namespace SELVARIA
{
    /// <summary>
    /// Parses scanned text (PDF417 barcode, magnetic stripe, bank card, MRZ, CAC) by running every
    /// registered parser of this assembly and keeping the result that recognised the most fields.
    /// </summary>
    public static class CommonParser
    {
        /// <summary>
        /// Parser types with their registration, by ascending Priority, so Priority breaks ties.
        /// </summary>
        private static readonly KeyValuePair<Type, IParserAttribute>[] _parsers =
            (from type in Assembly.GetExecutingAssembly().GetTypes()
             where typeof(IParser).IsAssignableFrom(type) && !type.IsAbstract
             from attr in type.GetCustomAttributes(false).OfType<IParserAttribute>()
             orderby attr.Priority
             select new KeyValuePair<Type, IParserAttribute>(type, attr)).ToArray();

        /// <summary>
        /// Returns null when no parser recognises the text.
        /// </summary>
        public static ParserResult Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException("text");

            var normalized = HealthCardParser.NormalizeScan(text).ToUpper();

            // Parsers keep state between calls, so each call gets fresh instances.
            var best = _parsers.Select(p => new { attr = p.Value, r = Run(p.Key, normalized, text) })
                               .Where(p => p.r != null)
                               .OrderByDescending(p => p.r.ParcedFields.Length)
                               .FirstOrDefault();
            if (best == null)
                return null;

            var pr = best.r;
            var guid = new Guid(best.attr.Guid);
            pr.Specification = best.attr.Version;
            pr.ParserId = guid;
            pr.IdentityCardPresenter.Specification = best.attr.Version.AsInferredOrEmpty();
            pr.IdentityCardPresenter.ParserGuid = guid.AsInferred();
            pr.IdentityCardPresenter.ParserType = best.attr.ParserType;
            pr.ValidationCode = LicenseAnalyzer.Analyze(pr.IdentityCardPresenter, best.attr.CountryCode);
            return pr;
        }

        private static ParserResult Run(Type type, string normalizedText, string scannedText)
        {
            try
            {
                return ((IParser)Activator.CreateInstance(type)).Parse(normalizedText, scannedText);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
