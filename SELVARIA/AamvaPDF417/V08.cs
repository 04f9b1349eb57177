/*
 * Turns AAMVA DL/ID barcode text into named fields for any header version inside a configured
 * range, using one element table loaded from resource text. Parse resets the dictionaries, then
 * runs ParseHeader, the base CreateDictionary and ParseFields over that table. Failures are logged
 * and return null. The class is not sealed: ParseHeader is virtual, and the protected constructor
 * lets a subclass choose its own header length and version range while keeping the same table.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;
namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2014", Priority = 1,
		Guid = "{EECEF276-100D-40AD-8E91-BC3CEF1DCCE8}")]
	class V08 : AamvaPDF417, IParser
	{
		protected readonly Dictionary<string, PDF417Element> _elements;
		protected int jurisdiction_version_number;

		/// <summary>
		/// Reads the table line by line, skipping blank lines and lines that start with '#'. A line
		/// needs at least four tab-separated columns, and the trimmed columns 0, 1 and 3 go to
		/// PDF417Element.Create; column 2 is not read. A null element or a repeated key is dropped,
		/// so the first line for a key wins.
		/// </summary>
		private static Dictionary<string, PDF417Element> DataElementMap (string list)
		{
			if (string.IsNullOrEmpty(list)) {
				throw new ArgumentException ("list");
			}
			Func<string, string> trim = s => s.Trim(new Char[] {' ', '\t', '\r', '\n'});
			var map = new Dictionary<string, PDF417Element> ();
			foreach (var val in list.Split(new char[] {'\n'})) {
				if (string.IsNullOrEmpty(val))
					continue;
				if (val.StartsWith("#"))
					continue; // It's a comment, ignore it.
				var sep = val.Split(new char[] {'\t'});
				if (sep.Length >= 4) {
					var key = trim(sep [0]);
					var nm = trim(sep [1]);
					var tp = trim(sep [3]);
					var el = PDF417Element.Create(key, nm, tp);
					if (el != null && !map.ContainsKey (key)) {
						map.Add (key, el);
					}
				}
			}
			return map;
		}

		public ParserResult Parse (string normalizedText, string scannedText)
		{
			_fields = new Dictionary<string, string> ();
			fields_desc = new Dictionary<string, string> ();
			found_bar_codes = new Dictionary<string, string> ();

			_fields.Add ("SPEC", "AAMVA DL/ID 2014");

			source = normalizedText;

			try {
				ParseHeader ();
				CreateDictionary ();
				ParseFields (_elements);

				return new ParserResult (new IdentityCardPresenter (_fields), _fields.Keys.ToArray (), _failed.ToArray ());
			} catch (ParserException e) {
				// This passes the indent level current at the throw, since no level is captured
				// beforehand.
				AamvaPDF417.Error (Debug.IndentLevel, e);
				return null;
			} catch (Exception e) {
				AamvaPDF417.Error (Debug.IndentLevel, e);
				return null;
			}
		}

		protected void ParseFields (Dictionary<string, PDF417Element> elements)
		{
			// Only codes present in both the table and the found codes are visited. Each value
			// goes through ParseValue and is stored under the element's Name, and the first value
			// for a name is kept.
			foreach (var key in elements.Keys.Where(c=>found_bar_codes.ContainsKey(c))) {
				string value;
				if (found_bar_codes.TryGetValue (key, out value)) {
					var el = elements [key];
					var name = el.Name;
					value = ParseValue (el, value);
					if (!_fields.ContainsKey (name)) {
						_fields.Add (name, value);	
					}
				}
			}
		}

		/// <summary>
		/// Returns the value unchanged.
		/// </summary>
		private string ParseValue (PDF417Element element, string value)
		{
			return value;
		}

		/// <summary>
		/// Going by the protected constructor's parameter names, 21 is the header length, 99 the
		/// highest accepted version and 7 the lowest.
		/// </summary>
		public V08 () : base (21, 99, 7)
		{
			_elements = DataElementMap (AamvaParserResources.Aamva2D08Elements);
		}

		protected V08 (int header_length, int maxAamvaVerision, int minAamvaVersion) : base(header_length,maxAamvaVerision, minAamvaVersion)
		{
			_elements = DataElementMap (AamvaParserResources.Aamva2D08Elements);
		}

		protected virtual void ParseHeader ()
		{
			if (source.Length <= header_length) {
				throw new ParserException (AamvaParserResources.ErrorHeaderSize);
			}

			if (source [0] != 0x40) { // precise 0x40/'@' character is at 0th position.
				throw new ParserException (AamvaParserResources.ComplianceIndicatorNotFound);
			}
			data_element_separator = source [1];
			record_separator = source [2];
			segment_terminator = source [3];
			file_type = source.Substring (4, 5);
			_fields.Add ("IIN", source.Substring (9, 6));
			var vn = Convert.ToInt32 (source.Substring (15, 2));
			// The range check is inclusive: with 7 and 99, versions "07" through "99" pass and
			// "06" throws.
			if (min_aamva_version_number > vn || max_aamva_version_number < vn) {
				throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
			}
			jurisdiction_version_number = Convert.ToInt32 (source.Substring (17, 2));
			number_of_entries = Convert.ToInt32 (source.Substring (19, 2));
			// A zero or negative count is raised to 1.
			if (number_of_entries <= 0)
				number_of_entries = 1;
		}
	}
}
