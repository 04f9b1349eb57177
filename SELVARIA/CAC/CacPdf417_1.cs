/*
 * Parses the Common Access Card layout whose first character is 1, using the same element map and
 * base-32 traits as the N layout. The whole text is cut into fixed-width fields from index 0, and
 * tagged fields become decimal numbers or yyyyMMdd dates. Parse creates new field dictionaries,
 * seeds SPEC, CountryCode and DTYPE, checks the first character, then reads the fields. Any
 * exception ends in null after the debug indent is restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    ///     CAC PDF417 parser for the base32 encoded format, version 1.
    /// </summary>
    [CACPDF417Parser("Common Access Card PDF 417", Priority = 1, Guid = "{2B85CD82-34DD-407B-A7B9-0472CB0AD525}")]
    internal sealed class CacPdf417_1 : BaseCacPaser
    {
        public CacPdf417_1()
            : base("1")
        {
            // Must be set before DataElementMapEx, which looks up each row's trait name here. For
            // example, the Base32ToBase10 trait turns 1A into 42.
            _traitsFn = new Dictionary<string, Func<string, string>>
                        {
                            {"Base32ToBase10", Base32ToBase10},
                            {
                                "ConvertDate",
                                dt => Base32Helper.DaysToDate(Base32Helper.FromBase32(dt))
                                                  .ToString("yyyyMMdd")
                                }
                        };
            _elements = DataElementMapEx(CommonAccessCardResources.CacPDF417_TextData_N);
        }

        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            _fields_desc = new Dictionary<string, string>();
            _found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "Common Access Card " + _expectedVersion);
            _fields.Add("CountryCode", "USA");
            _fields.Add("DTYPE", "CAC");
            _source = normalizedText;
            // Saved so that Error can restore the indent if an exception skips the decrements
            // below.
            int indentLevel = Debug.IndentLevel;
            try
            {
                Debug.IndentLevel++;
                ParseHeader(normalizedText);
                Debug.IndentLevel--;

                Debug.IndentLevel++;
                ParseText();
                Debug.IndentLevel--;

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException pe)
            {
                Error(indentLevel, pe);
            }
            catch (Exception polaEx)
            {
                Error(indentLevel, polaEx);
            }
            return null;
        }

        protected override void ParseText()
        {
            string textsource = _source;
            int startPos = 0;
            foreach (Element element in _elements)
            {
                int size = element.Size;
                // Stops quietly when the text ends at an element boundary, and the remaining
                // elements are absent from the result.
                if (startPos >= textsource.Length)
                {
                    return;
                }
                string elementvalue = textsource.Substring(startPos, Math.Min(size, textsource.Length - startPos));
                startPos += size;
                if (element.Converter != null)
                    elementvalue = element.Converter(elementvalue);
                _fields.Add(element.Name, elementvalue);
            }
        }

        protected override void ParseHeader(string source)
        {
            // Compares only the first character with the expected version. An empty text throws
            // from Substring, and Parse returns null.
            if (_expectedVersion != source.Substring(0, 1))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
        }
    }
}
