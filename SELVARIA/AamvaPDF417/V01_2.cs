/*
 * Parses a PDF417 text with an "@" header into named identity fields. Parse resets the shared
 * dictionaries and then runs three steps in order, each reading state the step before it filled.
 * ParseHeader reads separators, IIN, version and entry count from fixed positions.
 * CreateDictionary uses the directory entry to cut out the DL or ID subfile and splits it into
 * three-letter codes and values in found_bar_codes. ParseFields then copies the codes listed in
 * the mandatory and optional maps into _fields. Any exception is logged and gives a null result.
 */
using System;
using SELVARIA;
using SELVARIA.aamva_parser;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 2, Guid = "{DCE2DFDC-4BC5-4199-B714-C52D8CF8FA2D}")]
    sealed class V01_2 : BaseV01, IParser
    {
        #region BaseAamvaParser Members

        /// <summary>
        /// Depends on ParseHeader having set number_of_entries and both separators. Throws
        /// ParserException on a non-positive header length or entry count, or on a null source.
        /// </summary>
        protected override void CreateDictionary()
        {
            if (header_length <= 0)
                throw new ParserException(AamvaParserResources.ErrorHeaderSize);

            if (number_of_entries <= 0)
                throw new ParserException(AamvaParserResources.ErrorZeroEntries);

            if (source == null)
                throw new ParserException(AamvaParserResources.ErrorSourceIsNull);

            // Directory entries follow the header at 10 characters each: a two-letter designator,
            // a four-digit offset and a four-digit length. The loop stops on the first DL or ID
            // entry and leaves curr_pos on it. For example, "DL00410278" gives offset 41 and
            // length 278.
            int curr_pos = header_length;
            for (int i = 0; i < number_of_entries; ++i)
            {
                string segment_designator = source.Substring(curr_pos, 2);
                if (segment_designator == "DL" || segment_designator == "ID")
                {
					_fields["DTYPE"] = segment_designator;
                    break;
                }
                curr_pos += 10;
            }

            // Without a DL or ID entry there is no offset and length to read.
            if (!_fields.ContainsKey("DTYPE"))
                throw new ParserException(AamvaParserResources.ErrorZeroEntries);

            // The offset goes through DLDAA_BackSearch, and its result becomes start. Non-digit
            // text in either four-character field throws FormatException, which Parse turns into
            // null.
            int start_align = Convert.ToInt32(source.Substring(curr_pos + 2, 4));
            int start = DLDAA_BackSearch(start_align);
            int sub_length = Convert.ToInt32(source.Substring(curr_pos + 6, 4));
 

            // A digit at start moves start one to the right; the cut below then begins at start -
            // 1.
            if (Char.IsDigit(source[start]))
            {
                start = start + 1;
            }

            // Keeps the cut inside the source. With a 300-character source, start 40 and length
            // 278, sub_length becomes 260, so Substring(39, 260) ends at index 298.
            if ((start + sub_length) > source.Length)
                sub_length = source.Length - start;

            string subfile = source.Substring(start - 1, sub_length);
            // Drops a leading DL or ID, then one leading L, so both "DLDAQ..." and "LDAQ..."
            // become "DAQ...".
            if (subfile.StartsWith("DL") || subfile.StartsWith("ID"))
            {
                subfile = subfile.Substring(2);
            }
            if (subfile.StartsWith("L"))
            {
                subfile = subfile.Substring(1);
            }
            // Each piece between separators is one element: the first three characters are the
            // code, and the rest, trimmed of spaces, tabs and line breaks, is the value. For
            // example, "DAQ0001 " gives DAQ mapped to "0001". Pieces under three characters are
            // skipped, and a repeated code keeps its last value.
            var spl = subfile.Split(new char[] { data_element_separator, segment_terminator });
            foreach (var s in spl)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.Length >= 3)
                    {
                        string Name = s.Substring(0, 3);
                        string Value = s.Substring(3, s.Length - 3).Trim(new char[] { ' ', '\t', '\r', '\n' });

                        found_bar_codes[Name] = Value;
                    }
                }
            }

            if (found_bar_codes == null || found_bar_codes.Count == 0)
            {
                throw new ParserException(AamvaParserResources.ErrorBarCodesNullOrEmpty);
            }
        }
        #endregion
        #region Parse

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2000");
            source = normalizedText;
            // The level is saved before the try because an exception between an increment and its
            // decrement leaves it raised. The saved value is passed to AamvaPDF417.Error.
            int indentLevel = Debug.IndentLevel;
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

                return new ParserResult(new IdentityCardPresenter(_fields),
                    _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException ex)
            {
                AamvaPDF417.Error(indentLevel, ex);
                return null;
            }
            catch (System.Exception ex)
            {
                AamvaPDF417.Error(indentLevel, ex);
                return null;
            }
        }

        /// <summary>
        /// Moves the first four characters of each present date to the end. "ABCD1234" becomes
        /// "ABCD1234ABCD" after the append and "1234ABCD" after the removal. A value shorter than
        /// four characters throws ArgumentOutOfRangeException.
        /// </summary>
        private void ConvertDates()
        {
                        string[] dates = {"ExpirationDate", "Birthdate", "IssueDate"};
            foreach (var date in dates)
            {
                string tmpDate;
                if (_fields.TryGetValue(date, out tmpDate) && tmpDate != null)
                {
                    tmpDate += tmpDate.Substring(0, 4);
                    tmpDate = tmpDate.Remove(0, 4);
                    _fields[date] = tmpDate;
                }
            }
        }
        #endregion
        #region Parse Body
        /// <summary>
        /// Copies every code found in the scan under the field name it maps to. Add throws
        /// ArgumentException if that name is already in _fields, and Parse then returns null.
        /// </summary>
        void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            if (codes == null)
            {
                throw new ArgumentNullException("codes");
            }
            foreach (var code in codes.Keys)
            {
                string strValue;
                if (found_bar_codes.ContainsKey(code) && found_bar_codes.TryGetValue(code, out strValue))
                {
                    string fieldName = codes[code];
                    _fields.Add(fieldName, strValue);
                }
            }
        }
        #endregion
        #region Parse Header

        public V01_2()
            : base(19, 1)
        {
        }
        /// <summary>
        /// Fixed positions: "@" at 0, data element separator at 1, record separator at 2, segment
        /// terminator at 3, file type at 4-8, IIN at 9-14, version at 15-16 and entry count at
        /// 17-18.
        /// </summary>
        void ParseHeader()
        {
            if (source.Length <= header_length)
            {
                throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            }

            if (source[0] != '@')
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }

            data_element_separator = source[1];

            if (source[2] != ((char)0x1E) && source[2] != ((char)0x1C) && source[2] != '6' )
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
            record_separator = source[2];
            
            segment_terminator = source[3];

            file_type = source.Substring(4, 5);
            // Spaces around the file type are trimmed before the comparison.
            if (file_type.Trim() != "ANSI")
            {
                throw new ParserException("Not ANSI");
            }

            _fields.Add("IIN", source.Substring(9, 6));

            // The two-digit version must equal max_aamva_version_number exactly.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            // A count of zero or less becomes 1, so the directory loop in CreateDictionary runs at
            // least once.
            number_of_entries = Convert.ToInt32(source.Substring(17, 2));
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }
        #endregion
    }
}
