/*
 * Finds every type in the running assembly that is marked with HealthCardParserAttribute, creates
 * an instance of it, and keeps the instances in a static list sorted by priority. Parse and
 * ParseCardOnly first normalize the scan. They then pass both the normalized upper-case text and
 * the raw text to each parser, and pick the non-null result with the most parsed fields. The
 * winning parser's version and GUID are written onto the result. ParseCardOnly then copies the
 * presenter's properties into an AamvaCard. The list is built once in the static constructor, and
 * every later call shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELVARIA.Functional;
using SELVARIA.HealthCard;


namespace SELVARIA
{
    public class HealthCardParser
    {
        private static List<ParserInfo> _parsers;

        static HealthCardParser()
        {
            _parsers = new List<ParserInfo>(FindParsers());
            _parsers.Sort();
        }

        private static IEnumerable<ParserInfo> FindParsers()
        {
            // CreateInstance by full name needs a public parameterless constructor. An attribute
            // Guid string that does not parse throws here and makes the type initializer fail.
            return from type in Assembly.GetExecutingAssembly().GetTypes()
                      let attr = (IParserAttribute)Attribute.GetCustomAttribute(type, typeof(HealthCardParserAttribute))
                      where attr != null
                      let parser = (IParser)Assembly.GetExecutingAssembly().CreateInstance(type.FullName)
                      select new ParserInfo(parser) {
                          Priority = attr.Priority,
                          Guid = new Guid(attr.Guid),
                          Version = attr.Version
                      };
        }

        class ParserInfo : IComparable<ParserInfo>
        {
            public ParserInfo(IParser parser)
            {
                if (parser == null)
                    throw new ArgumentNullException("parser");
                
                Parser = parser;
            }

            internal int Priority { get; set; }
            internal IParser Parser { get; private set; }
            internal Guid Guid { get; set; }
            internal string Version { get; set; }

            public int CompareTo(ParserInfo other)
            {
                // Lower Priority sorts first; for example, 1 comes before 5.
                return this.Priority - other.Priority;
            }
        }

        /// <summary>
        /// Throws on null or empty input. Returns null when no parser gives a result.
        /// </summary>
        public static ParserResult Parse(string scanned_text)
        {
            if (string.IsNullOrEmpty(scanned_text))
                throw new ArgumentNullException("scanned_text");

            var normalized_text = NormalizeScan(scanned_text).ToUpper();

            // Every parser is run. Because OrderByDescending is stable, results with the same
            // parsed-field count keep their priority order.
            var recognized =
                from p in _parsers.Select(pi => new { pi, r = pi.Parser.Parse(normalized_text, scanned_text) })
                where p.r != null
                orderby p.r.ParcedFields.Length descending
                select new { p.pi.Version, p.pi.Guid, r = p.r };

            var result = recognized.ToArray().Select(pr =>
                                              new { Spec = pr.Version, Guid = pr.Guid, Result = pr.r }).FirstOrDefault();
            if (result != null)
            {
                ParserResult pr = result.Result;
                pr.IdentityCardPresenter.Specification = result.Spec.AsInferredOrEmpty();
                pr.IdentityCardPresenter.ParserGuid = result.Guid.AsInferred();
                pr.Specification = result.Spec;
                pr.ParserId = result.Guid;
                return pr;
            }
            return null;
        }

        /// <summary>
        /// Chooses the parser the same way as Parse, but returns the winning presenter's fields
        /// copied into a new AamvaCard.
        /// </summary>
        public static AamvaCard ParseCardOnly(string scanned_text)
        {
            if (string.IsNullOrEmpty(scanned_text))
                throw new ArgumentNullException("scanned_text");

            var normalized_text = NormalizeScan(scanned_text).ToUpper();

            var recognized =
                from p in _parsers.Select(pi => new { pi, r = pi.Parser.Parse(normalized_text, scanned_text) })
                where p.r != null
                orderby p.r.ParcedFields.Length descending
                select new { p.pi.Version, p.pi.Guid, r = p.r };

            var result = recognized.Select(pr =>
                                              new { Spec = pr.Version, Guid = pr.Guid, Result = pr.r }).FirstOrDefault();
            if (result != null)
            {
                ParserResult pr = result.Result;
                pr.IdentityCardPresenter.Specification = result.Spec.AsInferredOrEmpty();
                pr.IdentityCardPresenter.ParserGuid = result.Guid.AsInferred();
                pr.Specification = result.Spec;
                pr.ParserId = result.Guid;
                return pr.IdentityCardPresenter.CopyProperties<AamvaCard>();
            }
            return null;
        }

        /// <summary>
        /// Turns literal "\n" and "\r" escape text into real control characters and trims spaces
        /// and line breaks from both ends. It then rewrites the listed malformed headers to the
        /// expected header and collapses CRLF to LF.
        /// </summary>
        internal static string NormalizeScan(string original)
        {
            string correctHeader = "@\n\x1E\r";
            string[] badHeaders = new string[] {"@\r\n\x1E\r\n",  "@\n \n",  "@\n\n",  "@\n\r"};

            string normalized = original.Replace("\\n", "\n").Replace("\\r", "\r").Trim(new char[] {' ',  '\r',  '\n'});
            // Each malformed header is replaced wherever it appears in the text, not only at the
            // start.
            normalized = badHeaders.Aggregate(normalized, (current, corruptedHeader) => current.Replace(corruptedHeader, correctHeader));
            // Example: "A\r\nB" becomes "A\nB". A lone \r is left in place.
            return normalized.Replace("\r\n", "\n");
        }
    }
}
