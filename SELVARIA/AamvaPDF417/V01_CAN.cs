/*
 * Parses an "@" header that places a jurisdiction version before the entry count; the body is
 * handled by the base class's CreateDictionary. ParseHeader must run before CreateDictionary,
 * because that is where the separators and number_of_entries are set. Any exception in the
 * sequence is logged, and Parse returns null.
 */
using System;
using SELVARIA;
using SELVARIA.aamva_parser;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 1, Guid = "{CFD5A65E-BF67-4990-803F-BF60F1F313B4}", CountryCode = "CAN")]
    sealed class V01_CAN : BaseV02, IParser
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
            _fields.Add("SPEC", "AAMVA DL/ID 2000");
            source = normalizedText;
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
        #region Parse Body
        /// <summary>
        /// Adds each found code under its mapped name. A null map throws NullReferenceException and
        /// a repeated field name throws ArgumentException; Parse catches both.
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

        public V01_CAN()
            : base(21, 1)
        {
        }

        /// <summary>
        /// Fixed positions: "@" at 0, separators at 1-3, file type at 4-8 (stored without a check),
        /// IIN at 9-14, version at 15-16, jurisdiction version at 17-18 and entry count at 19-20. A
        /// source that ends before index 20 throws in Substring.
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

            // The version must equal max_aamva_version_number exactly.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            //  AC Jurisdiction version number
            jurisdiction_version_number = Convert.ToInt32(source.Substring(17, 2));
            number_of_entries = Convert.ToInt32(source.Substring(19, 2));
            // A count of zero or less becomes 1.
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }
        #endregion
    }
}
