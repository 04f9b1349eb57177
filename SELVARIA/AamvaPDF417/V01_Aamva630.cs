/*
 * Parses headers that have a record separator and the exact file type "AAMVA"; only version 1 is
 * accepted. Parse runs ParseHeader, the base CreateDictionary and then ParseFields for the
 * mandatory and optional maps, and returns null on any exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 2, Guid = "{1AD8AF8D-1F10-49f0-82D8-DA622268D8B8}")]
    internal sealed class V01_Aamva630 : BaseV01, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // The dictionaries are replaced on every call, so results from an earlier barcode do
            // not leak into this one.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2000");
            source = normalizedText;

            // Kept so that Error can put the debug indent back after a failure partway through the
            // sequence.
            int indent = Debug.IndentLevel;
            try
            {
                Debug.IndentLevel++;
                ParseHeader();
                Debug.IndentLevel--;
                CreateDictionary();
                Debug.IndentLevel++;
                ParseFields(mandatory, true);
                Debug.IndentLevel--;
                Debug.IndentLevel++;
                ParseFields(optional, false);
                Debug.IndentLevel--;

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException ex)
            {
                Error(indent, ex);
                return null;
            }
            catch (Exception ex)
            {
                Error(indent, ex);
                return null;
            }
        }

        private void ConvertDates()
        {
            foreach (string key in new[] { "ExpirationDate", "Birthdate", "IssueDate" })
            {
                {
                    string val;
                    if (_fields.TryGetValue(key, out val))
                    {
                        // FROM MMDDYYYY to YYYYMMDD
                        val = val + val.Substring(0, 4);
                        val = val.Remove(0, 4);
                        _fields[key] = val;
                    }
                }
            }
        }

        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            // Only codes present in found_bar_codes are copied, and the mandatory flag is not
            // used. A null map or a name already in _fields throws, and Parse then returns null.
            foreach (string code in codes.Keys)
            {
                if (!found_bar_codes.ContainsKey(code)) continue;
                string value;
                if (!found_bar_codes.TryGetValue(code, out value)) continue;
                string name = codes[code];
                _fields.Add(name, value);
            }

        }

        /// <summary>
        /// The header is 19 characters long, and the version must be 1.
        /// </summary>
        public V01_Aamva630() : base(19, 1)
        {
        }

        private void ParseHeader()
        {
            // Header layout: "@", element separator, record separator, segment terminator, "AAMVA"
            // at indexes 4 to 8, six-character IIN at 9, two-digit version at 15 and two-digit
            // count at 17.
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            record_separator = source[2];
            // Only 0x1E or 0x1C is accepted as the record separator.
            if (record_separator != '\x1e' && record_separator != '\x1c')
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            segment_terminator = source[3];
            file_type = source.Substring(4, 5);
            // The file type is compared untrimmed, so the five characters must be exactly "AAMVA".
            if (file_type != "AAMVA") throw new ParserException("Not AAMVA");

            _fields.Add("IIN", source.Substring(9, 6));
            // "01" parses to 1 and passes. Non-digit characters throw FormatException, which Parse
            // catches.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            number_of_entries = Convert.ToInt32(source.Substring(17, 2));
            // A zero or negative count becomes 1 so that at least one designator is examined.
            if (number_of_entries <= 0) number_of_entries = 1;
        }
    }
}
