/*
 * Parses headers that have no record separator and whose file type is read but never checked; only
 * version 1 is accepted. It overrides CreateDictionary to take both the data start and the data
 * length from the DL or ID subfile designator, instead of the base regex search. Parse returns
 * null on any exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("PARTIAL AAMVA DL/ID 2000", Priority = 3, Guid = "{F30C6B20-FC0A-4dff-B2E5-53B8A0E4435D}")]
    internal sealed class V01_woRS : BaseV01, IParser
    {
        static V01_woRS()
        {
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "PARTIALLY AAMVA DL/ID 2000");
            source = normalizedText;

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
            // Missing codes are skipped, and the mandatory flag is ignored. A null map or a
            // duplicate field name throws, and Parse returns null.
            foreach (string code in codes.Keys)
            {
                if (!found_bar_codes.ContainsKey(code)) continue;
                string value;
                if (!found_bar_codes.TryGetValue(code, out value)) continue;
                string name = codes[code];
                _fields.Add(name, value);
            }

        }

        protected override void CreateDictionary()
        {
            int offset = header_length;
            string dataType = null;

            // Designators are ten characters long and are stepped as in the base. If no DL or ID
            // is found, dataType keeps the last two characters read and offset sits past the final
            // designator.
            for (int i = 0; i < number_of_entries; ++i)
            {
                dataType = source.Substring(offset, 2);
                if (dataType == "DL" || dataType == "ID") { _fields["DTYPE"] = dataType; break; }

                ++offset;
                offset += 9;
            }

            // The designator's four-digit offset is reduced by one to give an index, so
            // "DL00400250" gives 39. DLDAA_BackSearch prefers a "DLDAA" found before that index.
            int address_start_pos = Convert.ToInt32(source.Substring(offset + 2, 4)) - 1;
            int start_pos = DLDAA_BackSearch(address_start_pos);
            // A leading digit is skipped, then the type letters, so a start that lands on "DL"
            // moves to the first element code.
            if (Char.IsDigit(source[start_pos])) ++start_pos;
            if (source.Substring(start_pos, 2) == dataType) start_pos += 2;

            // This is the designator's length field, 250 in the example above. It is clipped so
            // that the substring never runs past the end of the source.
            int total_length = Convert.ToInt32(source.Substring(offset + 6, 4));
            if (start_pos + total_length > source.Length)
                total_length = source.Length - start_pos;
            string dataElements = source.Substring(start_pos, total_length);

            // Only the element separator splits the data. A segment terminator other than a space,
            // tab, CR or LF stays on the last value.
            foreach (string code in dataElements.Split(data_element_separator))
            {
                // Pieces shorter than three characters are dropped, and a repeated code keeps its
                // last value. Unlike the base, an empty result does not throw.
                if (String.IsNullOrEmpty(code)) continue;
                if (code.Length < 3) continue;
                string real_code = code.Substring(0, 3);

                string value = code.Substring(3, code.Length - 3).Trim(new[] { ' ', '\t', '\r', '\n' });
                found_bar_codes[real_code] = value;
            }
        }

        /// <summary>
        /// The header is 18 characters long, and the version must be 1.
        /// </summary>
        public V01_woRS() : base(18, 1)
        {
        }

        private void ParseHeader()
        {
            // Header layout: "@", element separator, segment terminator, five-character file type
            // at index 3, IIN at 8, two-digit version at 14 and two-digit count at 16, for 18
            // characters.
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            segment_terminator = source[2];
            file_type = source.Substring(3, 5);

            _fields.Add("IIN", source.Substring(8, 6));
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(14, 2)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            number_of_entries = Convert.ToInt32(source.Substring(16, 2));
            if (number_of_entries <= 0) number_of_entries = 1;
        }
    }
}
