/*
 * Reads NC cards in the AAMVA36 layout by running the header, the directory scan, the element
 * split, the field mapping, the date conversion and the jurisdiction check in that order. Every
 * step shares state through the inherited fields (source, the separators, number_of_entries,
 * found_bar_codes and _fields), so ParseHeader must run before CreateDictionary, which needs the
 * separators and the entry count it sets. Any exception on the way ends Parse with null rather
 * than a partial result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;
using SELVARIA.Functional;

namespace SELVARIA.AamvaPDF417
{
    /// <summary>
    /// Variant for NC cards: it locates the data from the directory offset and length and converts
    /// the dates.
    /// </summary>
    [AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority = 3, JC= "NC", Guid = "{DB544DF4-FD5E-4c16-856D-1B169414EAEB}")]
    internal sealed class V01_Aamva36_NC : BaseV01, IParser
    {
        /// <summary>
        /// Skips the base regex search; does not throw when no element is found.
        /// </summary>
        protected override void CreateDictionary()
        {
            // Each directory entry is ten characters long. When no entry starts with DL or ID,
            // offset ends just past the last entry, and the reads below still use that position.
            int offset = header_length;
            for (int i = 0; i < number_of_entries; ++i)
            {
                // A text too short for the entry makes Substring throw, which Parse turns into
                // null.
                string dataType = source.Substring(offset, 2);
                if (dataType == "DL" || dataType == "ID") { _fields["DTYPE"] = dataType; break; }

                ++offset;
                offset += 9;
            }

            // The directory gives a four-digit offset and then a four-digit length after the type.
            int address_start_pos = Convert.ToInt32(source.Substring(offset + 2, 4));
            // The offset is moved one place forward before the "DLDAA" back search.
            address_start_pos = address_start_pos + 1;
            // The start found here is where the data slice begins; the length below is measured
            // from it.
            int start_pos = DLDAA_BackSearch(address_start_pos);

            // The length is the four digits that follow the four-digit offset.
            int total_length = Convert.ToInt32(source.Substring(offset + 6, 4));
            // The length is clipped to the end of the text. Example: start 40, length 300 and text
            // length 200 give length 160.
            if (start_pos + total_length > source.Length)
                total_length = source.Length - start_pos;
            string dataElements = source.Substring(start_pos, total_length);
            // Drops the leading type marker so the first element starts with its code, e.g.
            // "DLDAANAME" becomes "DAANAME".
            if (dataElements.StartsWith("DL") || dataElements.StartsWith("ID")) dataElements = dataElements.Substring(2);

            // Both the data element separator and the segment terminator split elements.
            foreach (string code in dataElements.Split(data_element_separator, segment_terminator))
            {
                if (String.IsNullOrEmpty(code)) continue;
                if (code.Length < 3) continue;
                // The first three characters are the code and the rest is the value, e.g. "DAQ123
                // \r" gives code "DAQ" and value "123"; a repeated code keeps its last value.
                string real_code = code.Substring(0, 3);

                string value = code.Substring(3, code.Length - 3).Trim(new[] { ' ', '\t', '\r', '\n' });
                found_bar_codes[real_code] = value;
            }
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // The dictionaries are replaced on each call, so fields from an earlier text don't
            // carry over.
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
                // Dates are converted before the card is built, so the card sees YYYYMMDD.
                ConvertDates();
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
            // Anything other than NC, including a null code, is rejected.
            if (IDCardHelper.EncodedOrInferred(card.JurisdictionCode).Return(null) != "NC") throw new ParserException("not NC");
        }

        /// <summary>
        /// Example: "01-31-2020" loses its dashes to give "01312020", gains "0131" to give
        /// "013120200131", and drops its first four characters to give "20200131". A value shorter
        /// than four characters throws.
        /// </summary>
        private void ConvertDates()
        {
            foreach (string key in new[] { "ExpirationDate", "Birthdate", "IssueDate" })
            {
                {
                    string val;
                    if (_fields.TryGetValue(key, out val))
                    {
                        // FROM MMDDYYYY to YYYYMMDD
                        val = val.Replace("-", "");
                        val = val + val.Substring(0, 4);
                        val = val.Remove(0, 4);
                        _fields[key] = val;
                    }
                }
            }
        }

        /// <summary>
        /// A code found in the elements is added under its mapped name. A name already in _fields,
        /// such as one set by both tables, makes Add throw, and Parse returns null.
        /// </summary>
        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {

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
            if (source.Length <= header_length) throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

            data_element_separator = source[1];
            record_separator = source[2];
            if (record_separator != '\x1c' && record_separator != '\x1e')
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            segment_terminator = source[3];
            file_type = source.Substring(4, 7);
            // Indexes 4 to 10; the IIN at 8 to 13 shares characters with it.
            if (file_type != "AAMVA36") throw new ParserException("Not AAMVA36");

            // Every 'A' in the IIN becomes '6'.
            string iin = source.Substring(8, 6).Replace('A', '6');
            _fields.Add("IIN", iin);
            // Index 14 must be a single digit equal to max_aamva_version_number; a non-digit
            // throws FormatException.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(14, 1)))
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            // Two digits at indexes 15 and 16 give the entry count; zero or less is raised to 1 so
            // the directory scan reads at least one entry.
            number_of_entries = Convert.ToInt32(source.Substring(15, 2));
            if (number_of_entries <= 0) number_of_entries = 1;
        }

        public V01_Aamva36_NC() : base(17, 0)
        {
        }
    }
}
