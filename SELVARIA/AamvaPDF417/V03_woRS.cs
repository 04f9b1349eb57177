/*
 * Parses PDF417 text whose header has no record separator. The header is one character shorter
 * than in V03, so each header position shifts down by one. Parse runs the same sequence as V03:
 * reset the shared dictionaries, run ParseHeader, run CreateDictionary, then map the mandatory and
 * optional codes into _fields. This class overrides CreateDictionary. The override searches the
 * 10-character directory entries for a DL or ID subfile and cuts that subfile out by its offset
 * and length. It splits the subfile into elements and records each 3-character element ID with its
 * trimmed value in found_bar_codes.
 */
using System;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{68AF4F18-CF9A-435b-B480-1A9151B2A350}")]
    sealed class V03_woRS : BaseV03, IParser
    {
        int jurisdiction_version_number;

        #region IParser Members

        protected override void CreateDictionary()
        {
            // Directory entries start right after the header; each is 10 characters: a 2-character
            // type, a 4-digit offset and a 4-digit length.
            var offset = header_length;
            int subfile_length;
            int data_chunk_offset;
            var entry = 0;
            // If no entry is DL or ID, the loop leaves offset one entry past the last one, and the
            // reads below use whatever text sits there.
            while (entry < number_of_entries)
            {
                string dataelement_id = source.Substring(offset, 2);

                if (dataelement_id == "DL" || dataelement_id == "ID")
                {
                    // Set through the indexer, so the value replaces any existing entry instead of
                    // throwing.
                    _fields["DTYPE"] = dataelement_id;
                    break;
                }

                entry++;
                offset += 10;
            }

            // The stored offset is one-based. For the entry "DL00410278", this gives 41 − 1 = 40,
            // and subfile_length is 278.
            data_chunk_offset = Convert.ToInt32(source.Substring(offset + 2, 4)) - 1;
            var data_chunk_offset_normalized = DLDAA_BackSearch(data_chunk_offset);
            subfile_length = Convert.ToInt32(source.Substring(offset + 6, 4));


            // If the declared length runs past the text, it is clipped. For example, a start of 40
            // with length 278 in 300 characters of text becomes 260.
            if (data_chunk_offset_normalized + subfile_length > source.Length)
                subfile_length = source.Length - data_chunk_offset_normalized;

            var dl = source.Substring(data_chunk_offset_normalized, subfile_length);

            // Removes the subfile type, so the first element begins with its own 3-character ID.
            if (dl.StartsWith("DL") || dl.StartsWith("ID"))
            {
                dl = dl.Substring(2);
            }

            // Splits on both the element separator and the segment terminator; consecutive
            // separators produce empty pieces, which are dropped below.
            var format_code = dl.Split(new char[] { data_element_separator, segment_terminator });//string splitter

            foreach (var fld in format_code)
            {
                // A piece shorter than 3 characters cannot hold an ID; a piece of exactly 3 gives
                // an empty value.
                if (!(string.IsNullOrEmpty(fld)) && fld.Length >= 3)
                {
                    var dataelement_id = fld.Substring(0, 3);
                    // The first three characters are the ID and the trimmed rest is the value, so
                    // "DCSDOE \r" gives "DCS" and "DOE".
                    var val = fld.Substring(3, fld.Length - 3).Trim(new char[] { ' ', '\t', '\r', '\n' });

                    // Both branches assign the value, so if an ID repeats, the last occurrence
                    // wins.
                    if (found_bar_codes.ContainsKey(dataelement_id))
                        found_bar_codes[dataelement_id] = val;
                    else
                        found_bar_codes[dataelement_id] = val;
                }
            }
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Fresh dictionaries for each call, as in V03, so earlier results cannot collide with
            // the Add calls.
            _fields = new System.Collections.Generic.Dictionary<string, string>();
            fields_desc = new System.Collections.Generic.Dictionary<string, string>();
            found_bar_codes = new System.Collections.Generic.Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2005");
            source = normalizedText;

            var indentLevel = System.Diagnostics.Debug.IndentLevel;
            try
            {
                System.Diagnostics.Debug.IndentLevel++;
                ParseHeader();
                System.Diagnostics.Debug.IndentLevel--;
                // Runs this class's override, which needs header_length, the separators and
                // number_of_entries set by ParseHeader.
                CreateDictionary();

                System.Diagnostics.Debug.IndentLevel++;
                ParseFields(mandatory, true);

                System.Diagnostics.Debug.IndentLevel--;
                System.Diagnostics.Debug.IndentLevel++;

                ParseFields(optional, false);

                System.Diagnostics.Debug.IndentLevel--;

                return new ParserResult(
                        new IdentityCardPresenter(_fields),
                        System.Linq.Enumerable.ToArray<string>(_fields.Keys),
                        _failed.ToArray());
            }
            catch (SELVARIA.aamva_parser.ParserException err)
            {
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
        /// Copies the value of each listed code that was found into _fields under its mapped name;
        /// a missing code adds nothing.
        /// </summary>
        private void ParseFields(System.Collections.Generic.Dictionary<string, string> codes, bool mandatory)
        {
            foreach (var aamva_key in codes.Keys)
            {
                string value;
                if (found_bar_codes.ContainsKey(aamva_key) && found_bar_codes.TryGetValue(aamva_key, out value))
                {
                    var key = codes[aamva_key];
                    _fields.Add(key, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// The 20 matches this header, which has no record-separator character.
        /// </summary>
        public V03_woRS()
            : base(20, 3)
        {

        }

        /// <summary>
        /// Header layout: '@' at 0, element separator at 1, segment terminator at 2, file type at
        /// 3–7, IIN at 8–13, version at 14–15, jurisdiction version at 16–17, entry count at 18–19;
        /// record_separator is not assigned.
        /// </summary>
        private void ParseHeader()
        {
            // More than header_length characters are needed, so indices up to 19 are in range and
            // the directory read can begin.
            if (source.Length <= header_length)
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.ErrorHeaderSize);

            if (source[0] != '@')
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            segment_terminator = source[2];
            file_type = source.Substring(3, 5);
            _fields.Add("IIN", source.Substring(8, 6));

            // Any version other than max_aamva_version_number aborts, and Parse returns null.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(14, 2)))
                throw new SELVARIA.aamva_parser.ParserException(AamvaParserResources.RecordSeparatorNotFound);

            jurisdiction_version_number = Convert.ToInt32(source.Substring(16, 2));
            number_of_entries = Convert.ToInt32(source.Substring(18, 2));
            // Raised to one so at least one directory entry is examined.
            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }
}
