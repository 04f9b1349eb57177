/*
 * Shared machinery for the Common Access Card barcode parsers. Subclass constructors load a
 * fixed-width element map from tab-separated resource text into _elements, and each Parse call
 * fills _fields by cutting the normalized text into pieces in map order. ParseHeader must succeed
 * before ParseText runs. Parse implementations create a new _fields first, because ParseText only
 * adds keys. Helpers such as ConvertDate, ModifyHeight and IsSponsor read or rewrite values
 * already in _fields, so they run after ParseText. Error restores the debug indent level that was
 * saved before a parse failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Base class for CAC PDF417 parser
    /// </summary>
    public abstract class BaseCacPaser : IParser
    {
        /// <summary>
        /// Element layout in reading order. Sizes are consecutive widths, so an element's offset is
        /// the sum of the sizes before it.
        /// </summary>
        internal List<Element> _elements;

        /// <summary>
        /// _source
        /// </summary>
        protected string _source;

        /// <summary>
        /// _fields
        /// </summary>
        protected Dictionary<string, string> _fields;

        /// <summary>
        /// _fields_Desc
        /// </summary>
        protected Dictionary<string, string> _fields_desc;

        /// <summary>
        /// _found_Bar_Codes
        /// </summary>
        protected Dictionary<string, string> _found_bar_codes;

        /// <summary>
        /// <para>Current file version.</para>
        /// </summary>
        protected readonly string _expectedVersion;

        protected int _pdf417_size;

        protected int _chk_sum;

        protected int _rsize;

        /// <summary>
        /// Dictionary of traits functions.
        /// </summary>
        protected Dictionary<string, Func<string, string>> _traitsFn = new Dictionary<string, Func<string, string>>();

        /// <summary>
        /// _failed
        /// </summary>
        protected List<string> _failed = new List<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="version">The specific version.</param>
        protected BaseCacPaser(string version)
        {
            // The expected version character, checked against the header.
            _expectedVersion = version;
        }

        /// <summary>
        /// Builds a map from newline-separated rows of name, description and size, separated by
        /// tabs; Trim removes any trailing carriage return. Rows with fewer than three columns are
        /// skipped. A size that is not an integer makes int.Parse throw.
        /// </summary>
        internal List<Element> DataElementMap(string list)
        {
            if (string.IsNullOrEmpty(list))
            {
                throw new ArgumentException("list");
            }

            var elements = new List<Element>();
            foreach (var row in list.Split('\n'))
            {
                if (string.IsNullOrEmpty(row))
                {
                    continue;
                }

                string[] parts = row.Split('\t');

                if (parts.Length >= 3)
                {
                    elements.Add(
                        new Element
                        {
                            Name = parts[0].Trim(),
                            Description = parts[1].Trim(),
                            Size = int.Parse(parts[2].Trim())
                        });
                }
            }
            return elements;
        }

        /// <summary>
        /// Reads rows of name, size and an optional trait name, and looks the trait up in
        /// _traitsFn, so that dictionary must be filled before this runs. An unknown or absent
        /// trait leaves Converter null, and the value is stored as read.
        /// </summary>
        internal List<Element> DataElementMapEx(string list)
        {
            if (string.IsNullOrEmpty(list))
            {
                throw new ArgumentException("list");
            }

            var elements = new List<Element>();
            foreach (var row in list.Split('\n'))
            {
                if (string.IsNullOrEmpty(row))
                {
                    continue;
                }

                string[] parts = row.Split('\t');

                if (parts.Length >= 2)
                {
                    var element = new Element
                                  {
                                      Name = parts[0].Trim(),
                                      Size = int.Parse(parts[1].Trim())
                                  };
                    Func<string, string> fn;
                    if (parts.Length > 2 && _traitsFn.TryGetValue(parts[2].Trim(), out fn))
                    {
                        element.Converter = fn;
                    }
                    elements.Add(element);
                }
            }
            return elements;
        }

        /// <summary>
        /// Parse work for specific format.
        /// </summary>
        /// <param name="normalizedText"></param>
        /// <param name="scannedText"></param>
        /// <returns></returns>
        public abstract ParserResult Parse(string normalizedText, string scannedText);

        /// <summary>
        /// Rejects a null exception. Otherwise it only resets Debug.IndentLevel to the level the
        /// caller saved, which restores the indent when an exception skips the paired decrements.
        /// </summary>
        protected static void Error(int indent, Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }
            Debug.IndentLevel = indent;
        }

        /// <summary>
        /// Expects the prefix IDUS followed by the version character at index 4, so version 3
        /// accepts IDUS3. Shorter text fails the prefix test. Text that is exactly IDUS makes
        /// Substring throw ArgumentOutOfRangeException instead.
        /// </summary>
        protected virtual void ParseHeader(string source)
        {
            if (!source.StartsWith("IDUS"))
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }
            
            if (_expectedVersion != source.Substring(4, 1))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
        }


        /// <summary>
        /// Maps three-letter upper-case month abbreviations to two-digit month numbers for
        /// ConvertDate.
        /// </summary>
        protected static readonly Dictionary<string, string> _months = new Dictionary<string, string>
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

        /// <summary>
        /// IsSponsor determines correct specialized CAC parser descendant.
        /// </summary>
        /// <returns></returns>
        protected bool IsSponsor()
        {
            string issponsor;
            // Accepts only the exact values 1 and 0. A missing field or any other value, including
            // a padded one, throws.
            if (_fields.TryGetValue("IsSponsor", out issponsor))
            {
                if (issponsor == "1")
                {
                    return true;
                }
                if (issponsor == "0")
                {
                    return false;
                }
            }
            throw new ParserException("Unknown Format");
        }

        protected void ModifyHeight()
        {
            string height;
            if (_fields.TryGetValue("Height", out height))
            {
                // Puts a foot mark after the first character and an inch mark at the end, so 510
                // becomes 5'10 followed by a double quote.
                _fields["Height"] = height.Insert(1, "'") + '"';
            }
        }

        protected virtual void ParseText()
        {
            // Skips the first nine characters, which hold the header that ParseHeader checked, so
            // element offsets count from index 9.
            string textsource = _source.Substring(9, _source.Length - 9);
            int startPos = 0;
            foreach (Element element in _elements)
            {
                // When the text ends exactly at an element boundary, the next element gets an
                // empty value. Any element after that gives Substring a negative length and
                // throws.
                int size = element.Size;
                // The normalized text is trimmed, so a last field ending in blanks is read up to
                // the end of the text.
                string elementvalue = textsource.Substring(startPos, Math.Min(size, textsource.Length - startPos));
                startPos += size;
                // Only names containing Date, matched case-sensitively, go through ConvertDate.
                // Add throws if two elements share a name.
                if (element.Name.Contains("Date"))
                {
                    elementvalue = ConvertDate(elementvalue);
                }
                _fields.Add(element.Name, elementvalue);
            }
        }

        protected virtual string ConvertDate(string dt)
        {
            string month;
            // The month abbreviation sits at characters 4 to 6, so 1990JAN15 becomes 19900115.
            // Text shorter than seven characters throws, and an unknown abbreviation returns the
            // value unchanged.
            var smonth = dt.Substring(4, 3);
            if (!_months.TryGetValue(smonth, out month))
            {
                return dt;
            }
            return dt.Replace(smonth, month);
        }


        /// <summary>
        /// Decodes most significant digit first, with 0-9 as themselves and A upward as 10 and up,
        /// so 1A is 1*32+10 = 42 and the result is "42". The double is truncated to UInt32 and
        /// formatted with the invariant culture.
        /// </summary>
        protected string Base32ToBase10(string encodedNumber)
        {
            var decNumber = encodedNumber.FromBase32();
            
            var intNumber = (UInt32) decNumber;
            
            return intNumber.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Marks a class as a Common Access Card parser. The constructor argument is kept as Version,
    /// and ParserType is always CommonAccessCard. CountryCode and JC have private setters that this
    /// class never assigns, so they stay null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class CACPDF417ParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        public CACPDF417ParserAttribute(string version)
        {
            _version = version;
        }

        public string Version { get { return _version; } }
        #region IParserAttribute
        /// <summary>
        /// Gets or sets the Priority property value.
        /// </summary>
        public int Priority
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the ParserType property value.
        /// </summary>
        public ParserType ParserType { get { return ParserType.CommonAccessCard; } }

        /// <summary>
        /// Gets the CountryCode property value.
        /// </summary>
        public string CountryCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the JC property value.
        /// </summary>
        public string JC
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the Guid property value.
        /// </summary>
        public string Guid
        {
            get;
            set;
        }

        #endregion
    }
}
