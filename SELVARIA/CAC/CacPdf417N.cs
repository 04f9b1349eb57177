/*
 * Parses the Common Access Card layout whose first character is N. The whole normalized text is
 * cut into fixed-width elements, and elements tagged with a trait are decoded from base 32 into a
 * decimal number or a yyyyMMdd date. Parse seeds SPEC, CountryCode and DTYPE, checks the first
 * character, then fills _fields through the overridden ParseText. Any exception ends in null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    ///     CAC PDF417 parser for the base32 encoded format.
    /// </summary>
    [CACPDF417Parser("Common Access Card PDF 417", Priority = 1, Guid = "{8007FFD4-3A7C-4E1A-AD7D-A8373B22E504}")]
    internal sealed class CacPdf417N : BaseCacPaser
    {
        /// <summary>
        /// _traitsFn is assigned before DataElementMapEx because the map attaches converters by
        /// looking trait names up in it. The date trait counts base-32 days from 1 January 1000, so
        /// 10 is 32 days and gives 10000202.
        /// </summary>
        public CacPdf417N()
            : base("N")
        {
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
            // These keys are added before the elements, so an element with one of these names
            // makes Add throw and Parse return null.
            _fields.Add("SPEC", "Common Access Card " + _expectedVersion);
            _fields.Add("CountryCode", "USA");
            _fields.Add("DTYPE", "CAC");
            _source = normalizedText;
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
            // No header is skipped here: offsets start at index 0, so the first element includes
            // the version character.
            string textsource = _source;
            int startPos = 0;
            foreach (Element element in _elements)
            {
                int size = element.Size;
                // A short input stops parsing at an element boundary, and a partly filled last
                // element is read up to the end of the text.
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
            // An empty text makes Substring throw, which Parse turns into null, just as it does
            // for a wrong version character.
            if (_expectedVersion != source.Substring(0, 1))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
        }
    }
}
