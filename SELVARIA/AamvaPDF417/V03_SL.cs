/*
 * Turns AAMVA DL/ID 2005 barcode text whose data sits in a subfile of type SL into named fields,
 * and reports DTYPE as DL. ParseHeader sets the separators and entry count. CreateDictionary finds
 * the SL designator and splits its subfile into code/value pairs, and ParseFields renames the
 * codes through the mandatory and optional maps. Any exception is logged and gives a null result.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;
namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, JC = "SL",
		Guid = "{CFC1C045-47A4-4D2C-B675-9B100695CE1A}")]
	sealed class V03_SL : BaseV03, IParser
	{
		private int jurisdiction_version_number;

		/// <summary>
		/// Scans the 10-character designators (type, 4-digit offset, 4-digit length) that follow
		/// the 21-character header, and stops at the first one of type SL.
		/// </summary>
		protected override void CreateDictionary ()
		{
			if (header_length <= 0) {
				throw new ParserException (AamvaParserResources.ErrorHeaderSize);
			}

			if (number_of_entries <= 0) {
				throw new ParserException (AamvaParserResources.ErrorZeroEntries);
			}

			if (source == null) {
				throw new ParserException (AamvaParserResources.ErrorSourceIsNull);
			}

			int current_start = header_length;
			int i = 0;
			while (i < number_of_entries)
			{
				var val = source.Substring (current_start, 2);
				if (val == "SL") {
					_fields ["DTYPE"] = "DL";
					break;
				}
				i++;
				current_start += 10;
			}
			// The offset is measured from the designator itself, plus the 12 characters of a
			// designator and its repeated type tag. A designator "SL00410200" at 21 gives start 41
			// + 21 + 12 = 74 and length 200.
			int start = Convert.ToInt32 (source.Substring (current_start + 2, 4)) + current_start + "SLXXXXYYYYSL".Length;
			int length = Convert.ToInt32 (source.Substring (current_start + 6, 4));
			// A digit found at the computed start is stepped over by one position before the
			// subfile is cut.
			if (Char.IsDigit (source [start])) {
				start++;
			}
			// The length is trimmed so the substring ends at the end of the source instead of
			// throwing.
			if (start + length > source.Length) {
				length = source.Length - start;
			}
			var subfile = source.Substring (start, length);
			// Each piece of three or more characters becomes a three-letter code and its trimmed
			// remainder; a repeated code keeps its last value.
			var vals = subfile.Split (new char[]{data_element_separator, segment_terminator});
			foreach (var val in vals) {
				if (string.IsNullOrEmpty (val))
					continue;
				if (val.Length < 3)
					continue;
				var key = val.Substring (0, 3);
				string value = val.Substring (3, (val.Length - 3)).Trim (new Char[] {' ', '\t', '\r', '\n'});
				found_bar_codes [key] = value;
			}
			if (found_bar_codes == null || found_bar_codes.Count == 0) {
				throw new ParserException (AamvaParserResources.ErrorBarCodesNullOrEmpty);
			}
		}

		public ParserResult Parse (string normalizedText, string scannedText)
		{
			_fields = new Dictionary<string, string> ();
			fields_desc = new Dictionary<string, string> ();
			found_bar_codes = new Dictionary<string, string> ();

			_fields.Add ("SPEC", "AAMVA DL/ID 2005");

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
		/// Dictionary.Add throws if two codes map to one name, which Parse turns into a null
		/// result.
		/// </summary>
		private void ParseFields (Dictionary<string, string> codes, bool mandatory)
		{
			foreach (var key in codes.Keys) {
				string value;
				if (found_bar_codes.ContainsKey (key) && found_bar_codes.TryGetValue (key, out value)) {
					var val = codes [key];
					_fields.Add (val, value);
				}
			}
		}

		public V03_SL () : base (21, 3)
		{
		}

		/// <summary>
		/// The header layout is: '@' at 0, the three separators at 1 to 3, a five-character file
		/// type at 4–8, the IIN at 9–14, the version at 15–16 (it must equal
		/// max_aamva_version_number), the jurisdiction version at 17–18 and the entry count at
		/// 19–20.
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
			if (max_aamva_version_number != Convert.ToInt32 (source.Substring (15, 2))) {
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
