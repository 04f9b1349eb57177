/*
 * Turns AAMVA DL/ID 2011 barcode text with a 21-character header into named fields. The maps come
 * from the Aamva2D06 mandatory and optional resources, built once in the constructor. Parse resets
 * the per-instance dictionaries, then calls ParseHeader, the base CreateDictionary and ParseFields
 * for the mandatory map, then the optional map. Any exception is logged and turns into null.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2011", Priority = 1,
		Guid = "{76AEE826-FC11-4A1F-9247-1127F9C26932}")]
	sealed class V06 : AamvaPDF417, IParser
	{
		/// <summary>
		/// Parses tab-separated resource lines into code → name. Surrounding spaces, tabs and "\r"
		/// are trimmed, so "ABC\tXyz\r" gives ABC → Xyz. Short lines are skipped, and the first
		/// entry for a code is kept.
		/// </summary>
		private Dictionary<string, string> DataElementMap (string list)
		{
			if (string.IsNullOrEmpty(list)) {
				throw new ArgumentException ("list");
			}
			var map = new Dictionary<string, string> ();
			foreach (var val in list.Split(new char[] {'\n'})) {
				if (string.IsNullOrEmpty(val))
					continue;
				var sep = val.Split(new char[] {'\t'});
				if (sep.Length >= 2) {
					var key = sep[0].Trim(new char[] {' ', '\t', '\r', '\n'});
					var value = sep[1].Trim(new char[] {' ', '\t', '\r', '\n'});
					if (!map.ContainsKey (key)) {
						map.Add (key, value);
					}
				}
			}
			return map;
		}

		private int jurisdiction_version_number;

		public ParserResult Parse (string normalizedText, string scannedText)
		{
			_fields = new Dictionary<string, string> ();
			fields_desc = new Dictionary<string, string> ();
			found_bar_codes = new Dictionary<string, string> ();

			_fields.Add ("SPEC", "AAMVA DL/ID 2011");

			source = normalizedText;

			int initialIndent = Debug.IndentLevel;
			try {
				Debug.IndentLevel++;
				ParseHeader ();
				Debug.IndentLevel--;
				CreateDictionary ();
				Debug.IndentLevel++;
				ParseFields (mandatory, mandatory: true);
				Debug.IndentLevel--;
				Debug.IndentLevel++;
				ParseFields (optional, mandatory: false);
				Debug.IndentLevel--;

				return new ParserResult (new IdentityCardPresenter (_fields), _fields.Keys.ToArray (), _failed.ToArray ());
			} catch (ParserException e) {
				AamvaPDF417.Error (initialIndent, e);
				return null;
			} catch (Exception e) {
				AamvaPDF417.Error (initialIndent, e);
				return null;
			}
		}

		/// <summary>
		/// A found code is copied only when its mapped name is not yet in _fields, so duplicates
		/// across the two passes do not throw.
		/// </summary>
		private void ParseFields (Dictionary<string, string> codes, bool mandatory)
		{
			foreach (var key in codes.Keys) {
				string value;
				if (found_bar_codes.ContainsKey (key) && found_bar_codes.TryGetValue (key, out value)) {
					var val = codes [key];
					if (!_fields.ContainsKey (val)) {
						_fields.Add (val, value);	
					}
				}
			}
		}

		public V06 () : base (21, 6, 0)
		{
			mandatory = DataElementMap (AamvaParserResources.Aamva2D06MandatoryElements);
			optional = DataElementMap (AamvaParserResources.Aamva2D06OptionalElements);
		}

		/// <summary>
		/// Header characters: '@' at 0, separators at 1–3, the file type at 4–8, the IIN at 9–14,
		/// the version at 15–16 (checked for equality with max_aamva_version_number), the
		/// jurisdiction version at 17–18 and the entry count at 19–20.
		/// </summary>
		private void ParseHeader ()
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
			if (max_aamva_version_number != vn) {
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
