/*
 * Reads Bermuda barcode text laid out as AAMVA-style PDF417 data. Parse works on the scanned text.
 * AddSeparator puts a newline before each known element code, and ParseHeader reads the separators
 * and IIN from the fixed header. CreateDictionary then runs, and ParseFields copies values from
 * found_bar_codes into _fields under their field names, converting day-month-year dates. A result
 * is returned only when the CountryCode field is BMU; otherwise, or on any exception, Parse
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.CountrySpecial.Bermuda
{
    /// <summary>
    ///     Bermuda SPECIAL.
    /// </summary>
    [CountrySpecialParser("Bermuda", Priority = 1, Guid = "{111356D8-0AEB-40FA-AD73-9916337A21B1}", CountryCode = "BMU")
    ]
    internal class Bermuda_1 : AamvaPDF417.AamvaPDF417, IParser
    {
        protected static readonly Dictionary<string, string> _months;

        private static readonly Dictionary<string, string> _elements;

        static Bermuda_1()
        {
            _months = new Dictionary<string, string>
                      {
                          {"JAN", "01"},
                          {"FEB", "02"},
                          {"MAR", "03"},
                          {"APR", "04"},
                          {"MAY", "05"},
                          {"JUN", "06"},
                          {"JUL", "07"},
                          {"AUG", "08"},
                          {"SEP", "09"},
                          {"OCT", "10"},
                          {"NOV", "11"},
                          {"DEC", "12"}
                      };

            // Builds a code-to-field-name map from three concatenated element lists plus a ZBZ
            // entry. Each list must end with a newline, or its last row merges with the next
            // list's first row.
            _elements = DataElementMap(AamvaParserResources.Aamva2D04OptionalElements +
                                     AamvaParserResources.Aamva2D04HawaiiMandatoryElements +
                                     AamvaParserResources.Aamva2D08Elements +
                                     "ZBZ\tEnd\n");
        }

        private static Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list))
            {
                throw new ArgumentException("list");
            }

            var dict = new Dictionary<string, string>();

            foreach (var row in list.Split('\n'))
            {
                if (string.IsNullOrEmpty(row))
                {
                    continue;
                }

                var parts = row.Split('\t');
                if (parts.Length >= 2)
                {
                    var key = parts[0].Trim(' ', '\t', '\r', '\n');
                    var value = parts[1].Trim(' ', '\t', '\r', '\n');

                    // When a code appears in more than one list, the first row wins and later
                    // duplicates are ignored.
                    if (!dict.ContainsKey(key))
                    {
                        dict.Add(key, value);
                    }
                }
            }

            return dict;
        }

        public Bermuda_1()
            : base(21, 8, 1)
        {
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Every occurrence of every code gets a newline in front of it, including any that
            // happen to appear inside a value.
            source = AddSeparator(scannedText);
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2010");

            var indentLevel = Debug.IndentLevel;
            try
            {
                ParseHeader();
                CreateDictionary();
                ParseFields(_elements);
                var presenter = new IdentityCardPresenter(_fields);

                // Reading CountryCode with the indexer throws when the field is absent, and the
                // catch turns that into null.
                return _fields["CountryCode"] != "BMU" ? null : new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException pe)
            {
                Error(indentLevel, pe);
            }
            catch (Exception ex)
            {
                Error(indentLevel, ex);
            }
            return null;
        }

        private string AddSeparator(string text)
        {
            foreach (var key in _elements.Keys)
            {
                text = text.Replace(key, string.Format("\n{0}", key));
            }
            return text;
        }
        
        private void ParseHeader()
        {
            // The text must be longer than header_length. The separator characters sit at indexes
            // 1 to 3, the file type at 4 to 8, and the six-character IIN at 9 to 14.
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

            number_of_entries = 1;
        }

        private void ParseFields(Dictionary<string, string> codes)
        {
            foreach (string key in codes.Keys)
            {
                string value;
                // Codes are visited in map order, and a field name already in _fields is not
                // overwritten, so the first code mapped to a name supplies its value.
                if (found_bar_codes.ContainsKey(key) && found_bar_codes.TryGetValue(key, out value))
                {
                    string field = codes[key];
                    if (!_fields.ContainsKey(field))
                    {
                        AddField(field, value);
                    }
                }
            }
        }

        private string Format(string d)
        {
            // Prefixes a zero to any length other than two, so 5 becomes 05.
            return d.Length != 2 ? "0" + d : d;
        }

        private void AddField(string field, string value)
        {
            if (field.EndsWith("date", StringComparison.OrdinalIgnoreCase))
            {
                // Converts only values shaped like 5-Jan-2020, which becomes 20200105; other
                // values of date fields are stored unchanged. A three-letter month not in _months
                // makes the lookup throw, and Parse returns null.
                var m = Regex.Match(value, @"^(?<dd>\d{1,2})-(?<mmm>[A-Za-z]{3})-(?<yyyy>\d{4})$");
                if (m.Success)
                {
                    var dd = Format(m.Groups["dd"].Value);
                    var mmm = m.Groups["mmm"].Value;
                    var yyyy = m.Groups["yyyy"].Value;

                    var mm = _months[mmm.ToUpperInvariant()];
                    value = yyyy + mm + dd;
                }
            }

            _fields.Add(field, value);
        }
    }
}
