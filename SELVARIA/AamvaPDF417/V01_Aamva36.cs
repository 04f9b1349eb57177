/*
 * Parses a nonstandard header with no record separator and the literal file type "AAMVA36"; only
 * the version digit 0 is accepted. After the header it uses the base designator scan and element
 * split, then copies the mapped codes into _fields. Parse returns null when any step throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority = 3, Guid = "{B54100D6-2B35-40c1-9E71-9214958CD695}")]
    internal sealed class V01_Aamva36 : BaseV01, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            // SPEC is added before the code maps are applied, so a map entry that also names
            // "SPEC" would make Add throw.
            _fields.Add("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");
            source = normalizedText;

            // Captured so that Error can reset the indent level after either kind of exception.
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

            // Each code found in the barcode is added under its mapped name, and missing codes are
            // skipped. A name already in _fields throws from Add, and Parse then returns null.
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
        /// The header is 16 characters long, and the version digit must be 0.
        /// </summary>
        public V01_Aamva36() : base(16, 0)
        {
        }

        private void ParseHeader()
        {
            // Header layout: "@", element separator, segment terminator, "AAMVA36" at indexes 3 to
            // 9, IIN up to index 12, one version digit at 13 and a two-digit entry count at 14,
            // which ends the header at 16.
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            segment_terminator = source[2];
            file_type = source.Substring(3, 7);
            if (file_type != "AAMVA36") throw new ParserException("Not AAMVA36");

            // The IIN window starts at index 7, inside "AAMVA36", so it reads "A36" and then three
            // more characters. Every 'A' is replaced with '6', so the value begins with "636".
            string iin = source.Substring(7, 6).Replace('A', '6');
            _fields.Add("IIN", iin);
            // Only the digit 0 matches. A non-digit throws FormatException, which Parse catches.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(13, 1)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            number_of_entries = Convert.ToInt32(source.Substring(14, 2));
            if (number_of_entries <= 0) number_of_entries = 1;
        }
    }
}
