/*
 * Parses barcode text whose header starts with "@" and a record separator and has the file type
 * "ANSI"; only version 1 is accepted. Parse runs ParseHeader, the base CreateDictionary and then
 * ParseFields over the mandatory and optional maps, and builds a ParserResult from _fields. It
 * returns null when any step throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 1, Guid = "{18F65553-5CC7-4fc0-A3F1-EEAD2FB9690A}")]
    internal sealed class V01 : BaseV01, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Each call gets fresh dictionaries, so a reused instance does not keep fields from
            // the previous barcode.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2000");
            source = normalizedText;

            // Saved so that Error can restore the indent level whichever catch runs.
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
                    if (_fields.TryGetValue(key, out val) && val != null)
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
            if (codes == null) throw new ArgumentNullException("codes");

            // Codes missing from the barcode are skipped, and the mandatory flag is never read.
            // _fields.Add throws if a name is already present, such as one mapped to "SPEC" or
            // "IIN", and Parse then returns null.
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
        /// The header is 19 characters long, and the version in it must be 1.
        /// </summary>
        public V01() : base(19, 1)
        {
        }

        private void ParseHeader()
        {
            // Header layout: "@", element separator, record separator, segment terminator,
            // five-character file type, six-character IIN, two-digit version and two-digit entry
            // count; 1+1+1+1+5+6+2+2 = 19.
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            record_separator = source[2];
            // The record separators accepted are 0x1E, 0x1C and the character '6'.
            if (record_separator != '\x1e' && record_separator != '\x1c' && record_separator != '6')
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            segment_terminator = source[3];
            file_type = source.Substring(4, 5);
            // The file type is trimmed, so "ANSI " with a trailing space passes.
            if (file_type.Trim() != "ANSI") throw new ParserException("Not ANSI");

            _fields.Add("IIN", source.Substring(9, 6));
            // A non-numeric version or count throws FormatException, which Parse's general catch
            // also turns into null.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            number_of_entries = Convert.ToInt32(source.Substring(17, 2));
            // A zero or negative count is raised to 1, so CreateDictionary still reads at least
            // one designator.
            if (number_of_entries <= 0) number_of_entries = 1;
        }
    }
}
