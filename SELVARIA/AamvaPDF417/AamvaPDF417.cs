/*
 * Turns the text of an AAMVA-style PDF417 barcode into a map from element code to value. A derived
 * parser reads the header first and fills the shared separators, file type and number_of_entries.
 * CreateDictionary then walks the subfile designators after the header, finds where the data
 * elements start and fills found_bar_codes. The mandatory and optional maps translate those codes
 * into named entries of _fields. Error resets the debug indent level after a failed parse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;
using SELVARIA.Functional;

namespace SELVARIA.AamvaPDF417
{
    internal abstract class AamvaPDF417
    {
        /// <summary>
        /// AddFailed appends to this list. The Parse methods here recreate the three dictionaries
        /// on each call but not this list, so its contents persist across calls on one instance.
        /// </summary>
        protected List<string> _failed = new List<string>();
        protected Dictionary<string, string> _fields = new Dictionary<string, string>();
        protected Dictionary<string, string> fields_desc = new Dictionary<string, string>();
        /// <summary>
        /// Maps each three-character element code to its trimmed value, as cut out by
        /// CreateDictionary. If a code repeats, its last value is kept.
        /// </summary>
        protected Dictionary<string, string> found_bar_codes = new Dictionary<string, string>();
        protected readonly int header_length;
        protected readonly int max_aamva_version_number;
        protected readonly int min_aamva_version_number;
        protected char data_element_separator;
        protected string file_type;
        protected Dictionary<string, string> mandatory;
        protected int number_of_entries = 1;
        protected Dictionary<string, string> optional;
        protected char record_separator;
        protected char segment_terminator;
        protected string source;

        protected AamvaPDF417(int header_length, int maxAamvaVerision, int minAamvaVersion = 0)
        {
            if (header_length <= 0) throw new ArgumentException(AamvaParserResources.ErrorHeaderSize);
            this.header_length = header_length;
            max_aamva_version_number = maxAamvaVerision;
            min_aamva_version_number = minAamvaVersion;
        }

        protected void AddFailed(string field)
        {
            _failed.Add(field);
        }

        protected virtual void CreateDictionary()
        {
            if (header_length <= 0) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (number_of_entries <= 0) throw new ParserException(AamvaParserResources.ErrorZeroEntries);
            if (source == null) throw new ParserException(AamvaParserResources.ErrorSourceIsNull);

            // Each designator is ten characters: a two-letter type, a four-digit offset and a
            // four-digit length, so the loop steps by 1 + 9. If no DL or ID type appears, offset
            // ends just past the last designator and dataType holds the last two characters read.
            int offset = header_length;
            string dataType = string.Empty;

            for (int i = 0; i < number_of_entries; ++i)
            {
                dataType = source.Substring(offset, 2);
                if (dataType == "DL" || dataType == "ID") {_fields["DTYPE"] = dataType; break;}

                ++offset;
                offset += 9;
            }

            // The regex matches eight digits, then DL or ID, then three capital letters. For
            // "...DL00310485DLDAQ..." it returns the index of "DAQ". The argument -1 is returned
            // when nothing matches.
            int startDataOffset = DL_ForwardSearch(-1);
            if (startDataOffset == -1)
            {
                // With no regex match, the four-digit offset of the chosen designator limits a
                // backward search for "DLDAA".
                int subsequentDataOffset = Convert.ToInt32(source.Substring(offset + 2, 4));
                startDataOffset = DLDAA_BackSearch(subsequentDataOffset);
            }

            if (Char.IsDigit(source[startDataOffset])) ++startDataOffset;
            if (startDataOffset >= 2 && 
                !source.Substring(startDataOffset - 2, 2).Equals(dataType) &&
                !Char.IsDigit(source[startDataOffset - 1]) &&
                Char.IsDigit(source[startDataOffset - 2])) --startDataOffset;

            // DL_ForwardSearch always searches the whole source and returns its argument only when
            // nothing matches. So whenever the regex matched, the adjustments just above are
            // replaced by the match position.
            startDataOffset = DL_ForwardSearch(startDataOffset);
            int dataLength = source.Length - startDataOffset;
            string dataElements = source.Substring(startDataOffset, dataLength);

            if (dataElements.StartsWith("DL") || dataElements.StartsWith("ID")) dataElements = dataElements.Substring(2);
            if (dataElements.StartsWith("L")) dataElements = dataElements.Substring(1);

            // The data is split on both the element separator and the segment terminator. Pieces
            // shorter than three characters are dropped.
            foreach (string code in dataElements.Split(data_element_separator, segment_terminator))
            {
                if (String.IsNullOrEmpty(code)) continue;
                if (code.Length < 3) continue;
                string real_code = code.Substring(0, 3);

                string value = code.Substring(3, code.Length - 3).Trim(new [] {' ', '\t', '\r', '\n'});
                found_bar_codes[real_code] = value;
            }
            if (found_bar_codes == null || found_bar_codes.Count == 0) throw new ParserException(AamvaParserResources.ErrorBarCodesNullOrEmpty);
        }

        protected int DLDAA_BackSearch(int offset)
        {
            // The window is clipped to the source length, and a match at index 0 counts as not
            // found. Returning index + 2 skips "DL" and lands on "DAA", so a match at 35 gives 37.
            int length = offset > source.Length ? source.Length : offset;
            int index = source.Substring(0, length).IndexOf("DLDAA", StringComparison.InvariantCultureIgnoreCase);
            return index > 0 ? index + 2 : offset;
        }

        protected int DL_ForwardSearch(int offset = 0)
        {
            var dlMatch = Regex.Match(source, @"(?<dl>\d{8}(DL|ID))[A-Z]{3}", RegexOptions.Compiled);
            return !dlMatch.Success ? offset : dlMatch.Groups["dl"].Index + dlMatch.Groups["dl"].Value.Length;
        }

        protected static void Error(int indent, Exception ex)
        {
            // Sets Debug.IndentLevel back to the value the caller saved before its try block,
            // which undoes any increments left by the exception.
            if (ex == null) throw new ArgumentNullException("ex");
            Debug.IndentLevel = indent;
        }

    }
}
