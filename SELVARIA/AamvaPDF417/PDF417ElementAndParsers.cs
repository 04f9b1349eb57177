/*
 * Parses the text of AAMVA DL/ID PDF417 barcodes into a name-to-value field dictionary, with one
 * class per header layout. Each Parse resets the inherited _fields, fields_desc and
 * found_bar_codes dictionaries and seeds a SPEC entry. It then stores the input in source and runs
 * ParseHeader, CreateDictionary and ParseFields in that order, so the separators, IIN and entry
 * count from the header are set before the body is handled. ParseFields copies each code found in
 * found_bar_codes into _fields, under the name given by a code table built at construction from
 * tab-separated resource text. Any exception during a parse is passed to Error and produces a null
 * result instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;
using SELVARIA.Functional;

namespace SELVARIA.AamvaPDF417
{
    /// <summary>
    /// Describes one data element of a code table: its code, its display name, and the length and
    /// type rules taken from a compact spec such as "V32ANS".
    /// </summary>
    internal class PDF417Element
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int FieldLength { get; set; }
        public bool IsLengthFixed { get; set; }
        public FieldType FieldType { get; set; }

        /// <summary>
        /// Returns null when len_type holds no length/type spec, so callers must check the result;
        /// name becomes Code and description becomes Name.
        /// </summary>
        public static PDF417Element Create(string name, string description, string len_type)
        {
            var element = new PDF417Element 
            {
                Code = name, 
                Name = description
            };
            return !ParseLengthType(ref element, len_type) ? null : element;
        }

        /// <summary>
        /// Finds the first run of F or V, digits and one to three of A, N or S anywhere in
        /// len_type. For "V32ANS" this gives IsLengthFixed false, FieldLength 32 and FieldType
        /// parsed from "ANS"; without a match the element is left unchanged and false is returned.
        /// </summary>
        private static bool ParseLengthType(ref PDF417Element element, string len_type)
        {
            var match = Regex.Match(len_type, @"(?<var>V|F)(?<len>\d+)(?<type>[ANS]{1,3})", RegexOptions.Compiled);
            if (match.Success)
            {
                var is_length_fixed = match.Groups["var"].Value == "F";
                var field_length = int.Parse(match.Groups["len"].Value);
                // Enum.Parse throws ArgumentException when the letters do not name a FieldType
                // member, so such a spec surfaces as an exception from Create rather than a null.
                var field_type = (FieldType)Enum.Parse(typeof(FieldType), match.Groups["type"].Value);
                element.IsLengthFixed = is_length_fixed;
                element.FieldLength = field_length;
                element.FieldType = field_type;
            }
            return match.Success;
        }
    }

    /// <summary>
    /// Canadian layout: the header is checked only for length and the leading '@', every separator
    /// is taken to be '\n', the IIN is searched for in the text, and the result is discarded unless
    /// the presenter reports country code "CAN".
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID CANADA", Priority = 1, Guid = "{45A1030D-1BAA-48E2-9CD6-5371F9DD60D0}", CountryCode = "CAN")]
    internal sealed class V03_CAN : V08, IParser
    {
        public V03_CAN() : base(21, 8, 3)
        {
        }

        /// <summary>
        /// The country filter runs after all fields are parsed, so a barcode that parses but
        /// belongs to another country yields null just like a failure.
        /// </summary>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            
            _fields.Add("SPEC", "AAMVA DL/ID 2014");
            source = normalizedText;

            try
            {
                ParseHeader();
                CreateDictionary();
                ParseFields(_elements);

                var result = new IdentityCardPresenter(_fields);
                // IDCardHelper.Return receives the presenter's country code and string.Empty; the
                // result is returned only when that call yields exactly "CAN", compared
                // case-sensitively.
                return
                    !SELVARIA.Functional.IDCardHelper.Return(result.CountryCode, string.Empty).Equals("CAN")
                        ? null
                        : new ParserResult(result, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException exception)
            {
                Error(Debug.IndentLevel, exception);
                return null;
            }
            catch (Exception exception)
            {
                Error(Debug.IndentLevel, exception);
                return null;
            }
        }


        protected override void ParseHeader()
        {
            // Input must be strictly longer than header_length, so a string of exactly
            // header_length characters is rejected too.
            if (source.Length <= header_length)
            {
                throw new ParserException(AamvaParserResources.ErrorHeaderSize);
            }

            if (source[0] != '@')
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }

            // The header's own separator characters are not read here; all three are fixed to
            // '\n'.
            data_element_separator = '\n';
            record_separator = '\n';
            segment_terminator = '\n';

            // The five characters at indexes 3 to 7 are taken as the file type.
            file_type = source.Substring(3, 5);

            // The IIN is not read at a fixed position: the first "ANSI" followed by optional
            // whitespace and six digits anywhere in the text supplies it, and when there is none
            // no IIN entry is added.
            const string expression = @"ANSI\s*(?<iin>\d{6})";
            var match = Regex.Match(source, expression);

            if (match.Success)
            {
                _fields.Add("IIN", match.Groups[@"iin"].Value);
            }

            number_of_entries = 1;
        }
    }

    /// <summary>
    /// Version layout with the two separators at indexes 1 and 2 and no segment terminator; code
    /// tables come from the Hawaii mandatory and optional element resources.
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID 2009", Priority = 1, Guid = "{97AA10FA-318C-425D-B59F-54423A2C1BF9}")]
    internal sealed class V04_1 : AamvaPDF417, IParser
    {
        /// <summary>
        /// Two-digit jurisdiction version read from indexes 16 and 17 of the header.
        /// </summary>
        private int jurisdiction_version_number;

        public V04_1() : base(20, 4, 0)
        {
            mandatory = DataElementMap(AamvaParserResources.Aamva2D04HawaiiMandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D04HawaiiOptionalElements);
        }

        /// <summary>
        /// Builds a code-to-name map from lines of the form code, tab, name; blank lines and lines
        /// without a tab are skipped. Both columns are trimmed of spaces, tabs and line breaks, and
        /// a repeated code keeps its first name. A null or empty list throws ArgumentException.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            var dictionary = new Dictionary<string, string>();
            foreach (var entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    var items = entry.Split('\t');
                    if (items.Length >= 2)
                    {
                        var key = items[0].Trim(' ', '\t', '\r', '\n');
                        var value = items[1].Trim(' ', '\t', '\r', '\n');
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, value);
                        }
                    }
                }
            }
            return dictionary;
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2009");

            source = normalizedText;
            // Captured before any increment, so Error gets the level from before the try even when
            // a step throws between an increment and its matching decrement.
            int indent = Debug.IndentLevel;
            try
            {
                Debug.IndentLevel++;
                ParseHeader();
                Debug.IndentLevel--;

                // CreateDictionary is the only call between the reset of found_bar_codes and the
                // ParseFields calls that read that dictionary.
                CreateDictionary();

                Debug.IndentLevel++;
                // Mandatory codes go first; because ParseFields never overwrites an existing name,
                // a mandatory value wins over an optional one mapped to the same name.
                ParseFields(mandatory, true);
                Debug.IndentLevel--;

                Debug.IndentLevel++;
                ParseFields(optional, false);
                Debug.IndentLevel--;

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException exception)
            {
                Error(indent, exception);
                return null;
            }
            catch (Exception exception)
            {
                Error(indent, exception);
                return null;
            }
        }

        /// <summary>
        /// For every table code that also appears in found_bar_codes, adds the value under the
        /// table's name; names already present, including SPEC and IIN, keep their first value.
        /// </summary>
        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            foreach (var key in codes.Keys)
            {
                string value;
                if (found_bar_codes.ContainsKey(key) && found_bar_codes.TryGetValue(key, out value))
                {
                    var name = codes[key];
                    if (!_fields.ContainsKey(name))
                    {
                        _fields.Add(name, value);
                    }
                }
            }
        }

        /// <summary>
        /// Header layout: '@' at 0, data element separator at 1, record separator at 2, file type
        /// at 3–7, IIN at 8–13, AAMVA version at 14–15, jurisdiction version at 16–17 and entry
        /// count at 18–19.
        /// </summary>
        private void ParseHeader()
        {
            // When header_length is at least 19, passing this check guarantees that index 19, the
            // last one read below, exists.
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
            file_type = source.Substring(3, 5);
            _fields.Add("IIN", source.Substring(8, 6));

            // The version must equal max_aamva_version_number exactly; non-digit text makes
            // Convert.ToInt32 throw FormatException, which Parse turns into null.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(14, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            jurisdiction_version_number = Convert.ToInt32(source.Substring(16, 2));
            number_of_entries = Convert.ToInt32(source.Substring(18, 2));

            // A count of 0, for example "00", is raised to 1, so the entry count is always at
            // least one.
            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }

    /// <summary>
    /// Same flow as V04_1, but the header also carries a segment terminator at index 3, which
    /// shifts every later header field one place to the right; the SPEC entry is "AAMVA DL/ID
    /// 2010".
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID 2009", Priority = 1, Guid = "{C9D3E112-9B11-4E8A-92A7-EE54B3ACF421}")]
    internal sealed class V05_SA : AamvaPDF417, IParser
    {
        private int jurisdiction_version_number;

        public V05_SA()
            : base(21, 5, 0)
        {
            mandatory = DataElementMap(AamvaParserResources.Aamva2D04HawaiiMandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D04HawaiiOptionalElements);
        }

        /// <summary>
        /// Same map format as V04_1: code in the first tab column, name in the second, first
        /// occurrence of a code kept, empty list rejected.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            var dictionary = new Dictionary<string, string>();
            foreach (string entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    var items = entry.Split('\t');
                    if (items.Length >= 2)
                    {
                        var key = items[0].Trim(' ', '\t', '\r', '\n');
                        var value = items[1].Trim(' ', '\t', '\r', '\n');
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, value);
                        }
                    }
                }
            }
            return dictionary;
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2010");

            source = normalizedText;
            // Captured before the try so Error gets the pre-parse level even when a step throws
            // while the level is raised.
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
            catch (ParserException exception)
            {
                Error(indent, exception);
                return null;
            }
            catch (Exception exception)
            {
                Error(indent, exception);
                return null;
            }
        }

        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            foreach (var key in codes.Keys)
            {
                string value;
                if (found_bar_codes.ContainsKey(key) && found_bar_codes.TryGetValue(key, out value))
                {
                    var name = codes[key];
                    if (!_fields.ContainsKey(name))
                    {
                        _fields.Add(name, value);
                    }
                }
            }
        }

        /// <summary>
        /// Layout: '@' at 0, separators at 1, 2 and 3, file type at 4–8, IIN at 9–14, version at
        /// 15–16, jurisdiction version at 17–18 and entry count at 19–20. Index 20 is only
        /// guaranteed to exist when header_length is at least 20.
        /// </summary>
        private void ParseHeader()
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

            if (max_aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            jurisdiction_version_number = Convert.ToInt32(source.Substring(17, 2));
            number_of_entries = Convert.ToInt32(source.Substring(19, 2));

            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }

    /// <summary>
    /// Header with three separators but no jurisdiction version, so the entry count follows the
    /// AAMVA version directly.
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID 2014", Priority = 1, Guid = "{4B1047F3-D32E-414B-A84C-9AC929E27A22}")]
    internal sealed class V08_2_ND : V08
    {
        public V08_2_ND()
            : base(19, 8, 7)
        {
        }



        /// <summary>
        /// Layout: separators at 1–3, file type at 4–8, IIN at 9–14, version at 15–16 and entry
        /// count at 17–18.
        /// </summary>
        protected override void ParseHeader()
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
            

            var value = Convert.ToInt32(source.Substring(15, 2));
            // The version is accepted in the inclusive range from min_aamva_version_number to
            // max_aamva_version_number; outside it a ParserException is thrown.
            if (min_aamva_version_number > value || max_aamva_version_number < value)
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            number_of_entries = Convert.ToInt32(source.Substring(17, 2));

            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }

    /// <summary>
    /// Layout without a segment terminator, like V04_1's header, but with a version range instead
    /// of one exact version.
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID 2014", Priority = 1, Guid = "{35D2E324-FE70-4536-BEA0-106B394F5060}")]
    internal sealed class V08_1 : V08
    {
        public V08_1()
            : base(20, 8, 7)
        {
        }



        /// <summary>
        /// Layout: separators at 1 and 2, file type at 3–7, IIN at 8–13, version at 14–15,
        /// jurisdiction version at 16–17 and entry count at 18–19.
        /// </summary>
        protected override void ParseHeader()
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
            file_type = source.Substring(3, 5);
            _fields.Add("IIN", source.Substring(8, 6));


            var value = Convert.ToInt32(source.Substring(14, 2));
            if (min_aamva_version_number > value || max_aamva_version_number < value)
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            jurisdiction_version_number = Convert.ToInt32(source.Substring(16, 2));
            number_of_entries = Convert.ToInt32(source.Substring(18, 2));

            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }

    /// <summary>
    /// Version-range layout whose code table is the Aamva2D08Elements resource parsed into
    /// PDF417Element entries; the protected constructor lets subclasses supply their own header
    /// length and version bounds while keeping that table.
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID 2014", Priority = 1, Guid = "{073D2AE1-7650-4CFA-9C01-7900D2DFC7A0}")]
    internal class V08_kbd : AamvaPDF417, IParser
    {
        /// <summary>
        /// Keyed by element code; each constructor loads it once per instance.
        /// </summary>
        protected readonly Dictionary<string, PDF417Element> _elements;
        protected int jurisdiction_version_number;

        /// <summary>
        /// By the order of the protected constructor's parameters, 21 is the header length, 99 the
        /// upper version bound and 7 the lower one.
        /// </summary>
        public V08_kbd()
            : base(21, 99, 7)
        {
            _elements = DataElementMap(AamvaParserResources.Aamva2D08Elements);
        }

        protected V08_kbd(int header_length, int maxAamvaVerision, int minAamvaVersion)
            : base(header_length, maxAamvaVerision, minAamvaVersion)
        {
            _elements = DataElementMap(AamvaParserResources.Aamva2D08Elements);
        }

        /// <summary>
        /// Each usable line needs at least four tab-separated columns: the code in the first, the
        /// name in the second and a length/type spec in the fourth, while the third is ignored.
        /// Lines starting with "#" are skipped, lines whose spec does not parse are dropped, and a
        /// repeated code keeps its first element.
        /// </summary>
        private static Dictionary<string, PDF417Element> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            Func<string, string> trim = s => s.Trim(' ', '\t', '\r', '\n');

            var dictionary = new Dictionary<string, PDF417Element>();
            foreach (string entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry) && !entry.StartsWith("#"))
                {
                    var items = entry.Split('\t');
                    if (items.Length >= 4)
                    {
                        var code = trim(items[0]);
                        var name = trim(items[1]);
                        var fieldLength = trim(items[3]);

                        var element = PDF417Element.Create(code, name, fieldLength);
                        if (element != null)
                        {
                            if (!dictionary.ContainsKey(code))
                            {
                                dictionary.Add(code, element);
                            }
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Unlike V04_1, this does not adjust Debug.IndentLevel, so Error receives the current
        /// level.
        /// </summary>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2014");

            source = normalizedText;

            try
            {
                ParseHeader();
                CreateDictionary();
                ParseFields(_elements);
                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException exception)
            {
                Error(Debug.IndentLevel, exception);
                return null;
            }
            catch (Exception exception)
            {
                Error(Debug.IndentLevel, exception);
                return null;
            }
        }

        /// <summary>
        /// Only codes present in found_bar_codes are visited. Each value passes through ParseValue,
        /// which returns it unchanged, and is stored under the element's Name unless that name is
        /// already set.
        /// </summary>
        protected void ParseFields(Dictionary<string, PDF417Element> elements)
        {
            foreach (string key in elements.Keys.Where(c => found_bar_codes.ContainsKey(c)))
            {
                string value;
                if (found_bar_codes.TryGetValue(key, out value))
                {
                    var element = elements[key];
                    var name = element.Name;
                    value = ParseValue(element, value);
                    if (!_fields.ContainsKey(name))
                    {
                        _fields.Add(name, value);
                    }
                }
            }
        }

        private string ParseValue(PDF417Element element, string value)
        {
            return value;
        }

        /// <summary>
        /// Default layout for this family: separators at 1–3, file type at 4–8, IIN at 9–14,
        /// version at 15–16 and entry count at 19–20, with indexes 17–18 not read.
        /// </summary>
        protected virtual void ParseHeader()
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

            // A character of '@' or above, which includes every letter, is not kept as the segment
            // terminator and '\n' is used instead; the file type is still read from index 4.
            if (segment_terminator >= '@')
            {
                segment_terminator = '\n';
            }

            file_type = source.Substring(4, 5);
            _fields.Add("IIN", source.Substring(9, 6));

            var value = Convert.ToInt32(source.Substring(15, 2));
            if (min_aamva_version_number > value || max_aamva_version_number < value)
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }           
            // On non-numeric text TryParse leaves 0 in number_of_entries instead of throwing, and
            // the check below then raises it to 1.
            int.TryParse(source.Substring(19, 2), out number_of_entries);

            if (number_of_entries <= 0)
                number_of_entries = 1;
        }
    }

    /// <summary>
    /// Loads mandatory and optional tables from the Aamva2D01 resources, with the columns in the
    /// opposite order to the other base classes.
    /// </summary>
    internal class BaseV01 : AamvaPDF417
    {
        public BaseV01(int header_length, int maxAamvaVerision) : base(header_length, maxAamvaVerision, 0)
        {
            // Runs after the base constructor has already received header_length; a zero or
            // negative value then makes construction fail.
            if (header_length <= 0)
            {
                throw new ArgumentException("header_length");
            }
            mandatory = DataElementMap(AamvaParserResources.Aamva2D01MandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D01OptionalElements);
        }

        /// <summary>
        /// The key comes from the second tab column and the value from the first, each trimmed of
        /// whitespace. Lines with fewer than two columns are skipped, and Dictionary.Add throws
        /// ArgumentException on a repeated key, so a duplicate line makes construction fail.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            var dictionary = new Dictionary<string, string>();
            foreach (string entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    string[] items = entry.Split('\t');
                    if(items.Length >= 2)
                    {
                        dictionary.Add(items[1].Trim(), items[0].Trim());
                    }
                }
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Loads the same Aamva2D03 mandatory and optional resources as BaseV03 and BaseV04, keyed by
    /// the first column.
    /// </summary>
    internal class BaseV02 : AamvaPDF417
    {
        public BaseV02(int header_length, int maxAamvaVerision)
            : base(header_length, maxAamvaVerision, 0)
        {
            if (header_length <= 0)
            {
                throw new ArgumentException("header_length");
            }
            mandatory = DataElementMap(AamvaParserResources.Aamva2D03MandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D03OptionalElements);
        }

        /// <summary>
        /// The first column is the key and the second the value, both trimmed; lines without a tab
        /// are skipped, and a repeated key makes Add throw and construction fail.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            var dictionary = new Dictionary<string, string>();
            foreach (string entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    string[] items = entry.Split('\t');
                    if (items.Length >= 2)
                    {
                        dictionary.Add(items[0].Trim(), items[1].Trim());
                    }
                }
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Base class for V03
    /// </summary>
    internal class BaseV03 : AamvaPDF417
    {
        /// <summary>
        /// Rejects a non-positive header length only after the base constructor has run, then loads
        /// the Aamva2D03 tables.
        /// </summary>
        public BaseV03(int header_length, int maxAamvaVerision)
            : base(header_length, maxAamvaVerision, 0)
        {
            if (header_length <= 0)
            {
                throw new ArgumentException("header_length");
            }
            mandatory = DataElementMap(AamvaParserResources.Aamva2D03MandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D03OptionalElements);
        }

        /// <summary>
        /// Same map rules as BaseV02: first column key, second column value, and a duplicate key
        /// throws.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            var dictionary = new Dictionary<string, string>();
            foreach (string entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    string[] items = entry.Split('\t');
                    if (items.Length >= 2)
                    {
                        dictionary.Add(items[0].Trim(), items[1].Trim());
                    }
                }
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Base class for V04
    /// </summary>
    internal class BaseV04 : AamvaPDF417
    {
        /// <summary>
        /// Same checks and the same Aamva2D03 tables as BaseV03.
        /// </summary>
        public BaseV04(int header_length, int maxAamvaVerision)
            : base(header_length, maxAamvaVerision, 0)
        {
            if (header_length <= 0)
            {
                throw new ArgumentException("header_length");
            }
            mandatory = DataElementMap(AamvaParserResources.Aamva2D03MandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D03OptionalElements);
        }

        /// <summary>
        /// Same map rules: first column key, second column value, blank and single-column lines
        /// skipped, and duplicates throw.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list)) throw new ArgumentException("list");

            var dictionary = new Dictionary<string, string>();
            foreach (string entry in list.Split('\n'))
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    string[] items = entry.Split('\t');
                    if (items.Length >= 2)
                    {
                        dictionary.Add(items[0].Trim(), items[1].Trim());
                    }
                }
            }
            return dictionary;
        }
    }
}
