/*
 * Parses an "@"-headed text from normalizedText, using the header whose jurisdiction version sits
 * at 17-18 and entry count at 19-20. Parse resets the shared dictionaries and runs ParseHeader,
 * CreateDictionary and ParseFields in that order, each depending on state the one before it set.
 * CreateDictionary takes the body from index 27 to the end and splits it into three-letter codes
 * and values. Any exception is logged and turns into a null result.
 */
using System;
using SELVARIA;
using SELVARIA.aamva_parser;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{AEA4F8EB-F4D8-412C-9366-77A7205A6CD9}", CountryCode = "CAN", JC = "AB")]
    sealed class V03_AB : BaseV03, IParser
    {
        /// <summary>
        /// Set from header positions 17-18 on each ParseHeader call.
        /// </summary>
        int jurisdiction_version_number;

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2005");
            source = normalizedText;
            // The level is saved before the try because an exception between an increment and its
            // decrement leaves it raised.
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

        /// <summary>
        /// Throws ParserException on a non-positive header length or entry count, or on a null
        /// source.
        /// </summary>
        protected override void CreateDictionary()
        {
            if (header_length <= 0)
                throw new ParserException(AamvaParserResources.ErrorHeaderSize);

            if (number_of_entries <= 0)
                throw new ParserException(AamvaParserResources.ErrorZeroEntries);

            if (source == null)
                throw new ParserException(AamvaParserResources.ErrorSourceIsNull);

            // Directory entries are 10 characters each. The walk stops on the first DL or ID
            // designator and only records it as DTYPE; a missing one is not an error.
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

            // The body runs from index 27 to the end, whatever the directory offset says. A source
            // shorter than 27 characters throws in Substring, and exactly 27 gives an empty body
            // and the empty-result ParserException.
            int start_align = 27;
            int sub_length = source.Length - start_align;

            string subfile = source.Substring(start_align, sub_length);
            // A leading DL or ID is dropped, then one leading L, so "DLDAQ..." and "LDAQ..." both
            // become "DAQ...".
            if (subfile.StartsWith("DL") || subfile.StartsWith("ID"))
            {
                subfile = subfile.Substring(2);
            }
            if (subfile.StartsWith("L"))
            {
                subfile = subfile.Substring(1);
            }
            // Each piece between the two separators yields its first three characters as the code
            // and the trimmed rest as the value. Shorter pieces are skipped, and the last
            // duplicate wins.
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
        /// Adds each found code under its mapped name. A null map or a name already in _fields
        /// throws, and Parse returns null.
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

        public V03_AB()
            : base(21, 3)
        {
        }
        /// <summary>
        /// Fixed positions: "@" at 0, separators at 1-3, file type at 4-8 (not checked), IIN at
        /// 9-14, version at 15-16, jurisdiction version at 17-18 and entry count at 19-20. A source
        /// that ends before index 20 throws.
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

            // The two-digit version must equal max_aamva_version_number exactly. Non-digit text
            // throws FormatException.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            //  AC Jurisdiction version number
            jurisdiction_version_number = Convert.ToInt32(source.Substring(17, 2));
            number_of_entries = Convert.ToInt32(source.Substring(19, 2));
            // A count of zero or less becomes 1, so the directory walk runs at least once.
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }
        #endregion

    }
}
