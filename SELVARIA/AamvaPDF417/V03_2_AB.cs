/*
 * Parses an "@"-headed text that may contain stray binary bytes and keeps one element per line.
 * Parse first replaces control and high characters with spaces, keeping line breaks and the string
 * length. ParseHeader takes the separators by position and finds the IIN by pattern.
 * CreateDictionary finds the body with DL_ForwardSearch and reads each line as a code and value.
 * ParseFields then copies the mapped codes into _fields, and any exception inside the try gives a
 * null result.
 */
using System;
using SELVARIA;
using SELVARIA.aamva_parser;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{DDDEDF56-48CD-4A1E-A8DA-22E0B5CE34D1}", CountryCode = "CAN", JC = "AB")]
    sealed class V03_2_AB : BaseV03, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2005");
            // This call runs before the try, so a null normalizedText throws ArgumentNullException
            // to the caller instead of returning null.
            source = RemoveBinaryCharacters(normalizedText);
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
        /// Maps each character one to one. CR, LF and character 30 pass through unchanged; anything
        /// below 32 or above 122 becomes a space. A tab or "{" therefore turns into a space, while
        /// "z" stays. Because the length is unchanged, positions in the source keep their meaning.
        /// </summary>
        string RemoveBinaryCharacters(string normalizedText)
        {
            return new string(new Func<IEnumerable<char>>(() =>
            {
                return normalizedText.Select(c => 
                {
                    switch (c)
                    {
                        case '\n':
                        case '\r':
                        case (char)30:
                            return c;
                    }
                    if (c < 32 || c > 122)
                    {
                        return ' ';
                    }
                    return c;
                });
            })().ToArray());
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

            // With number_of_entries fixed at 1, only the two characters at header_length are
            // checked for DL or ID.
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

            // DL_ForwardSearch is given 26, and everything from its result to the end forms the
            // subfile.
            int start_align = DL_ForwardSearch(26);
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
            // The body is split on line breaks only, which RemoveBinaryCharacters leaves in place,
            // and empty lines are dropped. Each remaining line of three or more characters gives a
            // code and a trimmed value; the last duplicate wins.
            var spl = subfile.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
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

        public V03_2_AB()
            : base(20, 3)
        {
        }

        /// <summary>
        /// Only positions 0-3 are read by position; nothing from 4 onward is checked.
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

            // The IIN is the six digits that follow "ANSI" and any whitespace, found anywhere in
            // the source. Without a match, no IIN field is added and parsing goes on.
            var m = Regex.Match(source, @"ANSI\s*(?<iin>\d{6})");
            if (m.Success)
            {
                _fields.Add("IIN", m.Groups["iin"].Value);
            }

            // The entry count is not read from the header but fixed at 1.
            number_of_entries = 1;
        }
        #endregion
    }
}
