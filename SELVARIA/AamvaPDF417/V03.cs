/*
 * Parses normalized PDF417 text whose header carries a record separator. Parse first resets the
 * three dictionaries shared through BaseV03 and stores the spec name, then ParseHeader reads the
 * separators, version and entry count. The inherited CreateDictionary then fills found_bar_codes,
 * and ParseFields copies the codes listed in the mandatory and optional maps into _fields under
 * their mapped names. That order is required because CreateDictionary works from the separators
 * and number_of_entries that ParseHeader sets. Any exception is passed to AamvaPDF417.Error, and
 * Parse returns null.
 */
using System;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{9AA37419-E3E2-478e-81F6-C326313306ED}")]
    sealed class V03 : BaseV03, IParser
    {
        /// <summary>
        /// The two-digit value at index 17 of the header.
        /// </summary>
        int jurisdiction_version_number;

        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // New dictionaries on every call, so nothing carries over from an earlier Parse;
            // reusing them would make the _fields.Add calls below throw on the SPEC and IIN keys.
            _fields = new System.Collections.Generic.Dictionary<string, string>();
            fields_desc = new System.Collections.Generic.Dictionary<string, string>();
            found_bar_codes = new System.Collections.Generic.Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2005");
            source = normalizedText;

            // Taken before any increment, so Error receives the level from before this parse
            // changed it.
            var indentLevel = System.Diagnostics.Debug.IndentLevel;
            try
            {
                System.Diagnostics.Debug.IndentLevel++;
                ParseHeader();

                System.Diagnostics.Debug.IndentLevel--;

                // Must follow ParseHeader, whose separators and entry count it depends on.
                CreateDictionary();
                System.Diagnostics.Debug.IndentLevel++;
                // Mandatory codes go in first; _fields.Add throws on a repeated name, so a mapped
                // name that equals SPEC or IIN, or that appears in both maps, falls to the generic
                // catch and gives null.
                ParseFields(mandatory, true);

                System.Diagnostics.Debug.IndentLevel--;
                System.Diagnostics.Debug.IndentLevel++;

                ParseFields(optional, false);

                System.Diagnostics.Debug.IndentLevel--;

                // The presenter wraps _fields, the key array lists every name that was filled, and
                // _failed is the inherited list.
                return new ParserResult(
                        new IdentityCardPresenter(_fields),
                        System.Linq.Enumerable.ToArray<string>(_fields.Keys),
                        _failed.ToArray());
            }
            catch (SELVARIA.aamva_parser.ParserException err)
            {
                // Both catch branches log the error the same way and return null instead of a
                // partial result.
                AamvaPDF417.Error(indentLevel, err);
                return null;
            }
            catch (Exception err)
            {
                AamvaPDF417.Error(indentLevel, err);
                return null;
            }
        }

        /// <summary>
        /// For each AAMVA code in codes, the value found in the scan is stored under the code's
        /// mapped display name.
        /// </summary>
        private void ParseFields(System.Collections.Generic.Dictionary<string, string> codes, bool mandatory)
        {
            foreach (string aamva_key in codes.Keys)
            {
                string value;
                // Codes that are absent from the scan are skipped silently, and nothing is added
                // to _failed for them.
                if (found_bar_codes.ContainsKey(aamva_key) && found_bar_codes.TryGetValue(aamva_key, out value))
                {
                    string key = codes[aamva_key];
                    _fields.Add(key, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// The 21 here against 20 in V03_woRS matches the extra record-separator character this
        /// header reads at index 2.
        /// </summary>
        public V03()
            : base(21, 3)
        {

        }

        /// <summary>
        /// Header layout: '@' at 0, element separator at 1, record separator at 2, segment
        /// terminator at 3, file type at 4–8, IIN at 9–14, version at 15–16, jurisdiction version
        /// at 17–18, entry count at 19–20.
        /// </summary>
        private void ParseHeader()
        {
            // Requires more than header_length characters, so every Substring below, up to index
            // 20, stays in range.
            if (source.Length <= header_length)
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.ErrorHeaderSize);

            if (source[0] != '@')
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            record_separator = source[2];
            segment_terminator = source[3];
            file_type = source.Substring(4, 5);
            _fields.Add("IIN", source.Substring(9, 6));

            // Only a version equal to max_aamva_version_number is accepted; non-digit text makes
            // Convert.ToInt32 throw, which the generic catch turns into null.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.RecordSeparatorNotFound);

            jurisdiction_version_number = Convert.ToInt32(source.Substring(17, 2));
            // source.Substring(19, 2) - Number of Entries
            number_of_entries = Convert.ToInt32(source.Substring(19, 2));
            // A zero or negative count is raised to one, so the directory scan still looks at the
            // first entry.
            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }
}
