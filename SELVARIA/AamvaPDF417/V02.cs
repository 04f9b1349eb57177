/*
 * Parses the header layout that puts a two-digit jurisdiction version before the entry count. Only
 * AAMVA version 2 with record separator 0x1E is accepted. It uses the base CreateDictionary, then
 * maps codes through the mandatory and optional tables into _fields. Parse returns null when any
 * step throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2003", Priority = 1, Guid = "{9789CF01-DAEC-4eba-8D97-FEE4E225D7F3}")]
    internal sealed class V02 : BaseV02, IParser
    {
        private int jurisdiction_version_number;

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Fresh dictionaries per call keep this barcode's fields apart from any earlier parse
            // on the same instance.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2003");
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

        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            // Codes absent from the barcode are skipped, and the mandatory flag is unused. A null
            // map or a field name already present throws, and Parse then returns null.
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
        /// The header is 21 characters long, and the version must be 2.
        /// </summary>
        public V02() : base(21, 2)
        {
        }

        private void ParseHeader()
        {
            // Header layout: "@", element separator, record separator, segment terminator,
            // five-character file type (not checked), IIN at index 9, version at 15, jurisdiction
            // version at 17 and entry count at 19, for 21 characters.
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            record_separator = source[2];
            // Only 0x1E is accepted as the record separator in this layout.
            if (record_separator != '\x1e') throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            segment_terminator = source[3];
            file_type = source.Substring(4, 5);

            _fields.Add("IIN", source.Substring(9, 6));
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            // The field must be two digits. A non-numeric pair throws FormatException, and Parse
            // returns null.
            jurisdiction_version_number = Convert.ToInt32(source.Substring(17, 2));
            number_of_entries = Convert.ToInt32(source.Substring(19, 2));
            // A zero or negative count is raised to 1 so that CreateDictionary reads at least one
            // designator.
            if (number_of_entries <= 0) number_of_entries = 1;
        }
    }
}
