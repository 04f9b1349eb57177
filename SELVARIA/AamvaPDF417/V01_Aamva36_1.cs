/*
 * Parses a nonstandard header that carries a record separator and the file type "AAMVA36"; only
 * the version digit 0 is accepted. After the header, designator and field steps, it builds the
 * card presenter and rejects cards whose jurisdiction comes out as "NC". Parse returns null when
 * any step throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;
using SELVARIA.Functional;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority = 3, Guid = "{A2CCE503-9E92-493d-BDDC-21D8F0FB7C81}")]
    internal sealed class V01_Aamva36_1 : BaseV01, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");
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
                // The presenter is built before the result because ValidateCard reads the
                // jurisdiction from it.
                var result = new IdentityCardPresenter(_fields);
                ValidateCard(result);
                return new ParserResult(result, _fields.Keys.ToArray(), _failed.ToArray());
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

        private void ValidateCard(IdentityCardPresenter card)
        {
            // This ParserException reaches Parse's catch, so such cards produce null instead of a
            // result.
            if (IDCardHelper.EncodedOrInferred(card.JurisdictionCode).Return(null) == "NC") throw new ParserException("doesn't support NC");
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

            // There is no null check on codes, so a null map throws NullReferenceException, which
            // the general catch turns into null. Duplicate names throw from Add in the same way.
            foreach (string code in codes.Keys)
            {
                if (!found_bar_codes.ContainsKey(code)) continue;
                string value;
                if (!found_bar_codes.TryGetValue(code, out value)) continue;
                string name = codes[code];
                _fields.Add(name, value);
            }
        }

        private void ParseHeader()
        {
            // Header layout: "@", element separator, record separator, segment terminator,
            // "AAMVA36" at indexes 4 to 10, IIN up to index 13, version digit at 14 and a
            // two-digit count at 15, for 17 characters.
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            record_separator = source[2];
            // Only 0x1C or 0x1E is accepted in the third position.
            if (record_separator != '\x1c' && record_separator != '\x1e')
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            segment_terminator = source[3];
            file_type = source.Substring(4, 7);
            if (file_type != "AAMVA36") throw new ParserException("Not AAMVA36");

            // The IIN is read from index 8, inside the file type, so it starts with "A36". Every
            // 'A' becomes '6', which gives "636" followed by the next three characters.
            string iin = source.Substring(8, 6).Replace('A', '6');
            _fields.Add("IIN", iin);
            // The single digit must equal the version 0 passed to the base constructor.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(14, 1)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            number_of_entries = Convert.ToInt32(source.Substring(15, 2));
            if (number_of_entries <= 0) number_of_entries = 1;
        }

        /// <summary>
        /// The header is 17 characters long, and the version must be 0.
        /// </summary>
        public V01_Aamva36_1() : base(17, 0)
        {
        }
    }
}
