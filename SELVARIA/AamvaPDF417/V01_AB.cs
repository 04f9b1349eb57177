/*
 * Parses a PDF417 text with an "@" header from the raw scannedText, not from normalizedText.
 * ParseHeader reads separators, IIN and entry count by position. CreateDictionary records DTYPE
 * from the directory and splits everything from index 41 onward into code/value pairs. ParseFields
 * copies the mapped codes into _fields. Each step relies on the state set by the step before it,
 * and any exception ends in a logged error and a null result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{AEC348D1-8A75-4318-9B9F-98A50263FB85}", JC = "AB", CountryCode = "CAN")]
    sealed class V01_AB : BaseV03, IParser
    {
        /// <summary>
        /// Every shared dictionary is recreated first, so nothing from an earlier scan remains. A
        /// FormatException from the header numbers or an ArgumentOutOfRangeException from a short
        /// source ends up in the second catch.
        /// </summary>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2005");
            source = scannedText;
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
        #region BaseAamvaParser Members

        protected override void CreateDictionary()
        {
            if (header_length <= 0)
                throw new ParserException(AamvaParserResources.ErrorHeaderSize);

            if (number_of_entries <= 0)
                throw new ParserException(AamvaParserResources.ErrorZeroEntries);

            if (source == null)
                throw new ParserException(AamvaParserResources.ErrorSourceIsNull);

            // The directory walk only sets DTYPE; if no DL or ID entry is found, parsing continues
            // without it.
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

            // The body always runs from index 41 to the end. A source shorter than 41 characters
            // throws in Substring. Exactly 41 characters gives an empty body and then the
            // empty-result ParserException.
            int start_align = 41;
            int sub_length = source.Length - start_align;

            string subfile = source.Substring(start_align, sub_length);
            if (subfile.StartsWith("DL") || subfile.StartsWith("ID"))
            {
                subfile = subfile.Substring(2);
            }
            if (subfile.StartsWith("L"))
            {
                subfile = subfile.Substring(1);
            }
            // Both separators split the body, so each element stands alone. Its first three
            // characters are the code and the trimmed rest is the value; pieces under three
            // characters are skipped, and the last duplicate wins.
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
        #region Parse Body
        /// <summary>
        /// A null codes map throws NullReferenceException at the foreach. A field name already in
        /// _fields makes Add throw. Parse catches both and returns null.
        /// </summary>
        void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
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

        public V01_AB()
            : base(19, 1)
        {
        }

        /// <summary>
        /// Same positions as the other "@" headers, but the record separator and file type are
        /// stored without any check.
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
            record_separator = source[2];
            segment_terminator = source[3];

            file_type = source.Substring(4, 5);
            _fields.Add("IIN", source.Substring(9, 6));

            // Trimming NUL and space lets padded fields such as "3 " convert. A field made only of
            // padding trims to empty and throws FormatException.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2).Trim(new char[] { '\0', ' ' })))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            // A count of zero or less becomes 1, so the directory walk runs at least once.
            number_of_entries = Convert.ToInt32(source.Substring(17, 2).Trim(new char[] { '\0', ' ' }));
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }
        #endregion
    }
}
