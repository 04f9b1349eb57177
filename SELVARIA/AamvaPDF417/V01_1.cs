/*
 * Turns the text of an AAMVA DL/ID 2000 barcode into a name-to-value dictionary wrapped in a
 * ParserResult. Parse resets the per-instance dictionaries, then runs ParseHeader,
 * CreateDictionary and ParseFields in that order. The header supplies the separators and entry
 * count that CreateDictionary uses to find and split the DL or ID subfile. ParseFields then
 * renames the collected three-letter codes through the mandatory and optional maps. Any exception
 * is logged through AamvaPDF417.Error and gives a null result.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;
namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 1,
		Guid = "{A1438884-A988-49AF-BE83-1192170A656F}")]
	sealed class V01_1 : BaseV01, IParser
	{
		public ParserResult Parse (string normalizedText, string scannedText)
		{
			_fields = new Dictionary<string, string> ();
			fields_desc = new Dictionary<string, string> ();
			found_bar_codes = new Dictionary<string, string> ();

			_fields.Add ("SPEC", "AAMVA DL/ID 2000");

			source = normalizedText;

			// This level is captured before the first increment, so Error receives the level from
			// before parsing even when a throw skips a matching decrement.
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
		/// Each subfile designator after the header is 10 characters long: a 2-letter type, a
		/// 4-digit offset and a 4-digit length. The loop stops at the first DL or ID designator and
		/// records its type as DTYPE.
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
			while (i < number_of_entries) {
				var val = source.Substring (current_start, 2);
				if (val == "DL" || val == "ID") {
					_fields ["DTYPE"] = val;
					break;
				}
				i++;
				current_start += 10;
			}
			// The offset is one-based, so a designator "DL00410200" gives start 40 and length 200;
			// DLDAA_BackSearch may then move that start.
			int start = Convert.ToInt32 (source.Substring (current_start + 2, 4)) - 1;
			start = DLDAA_BackSearch (start);
			int length = Convert.ToInt32 (source.Substring (current_start + 6, 4));
			// A length that runs past the text is clamped: with start 40, length 200 and a
			// 220-character source, length becomes 180.
			if (start + length > source.Length) {
				length = source.Length - start;
			}
			var subfile = source.Substring (start, length);
			if (subfile.StartsWith ("DL") || subfile.StartsWith ("ID"))
				subfile = subfile.Substring (2); //remove head tags ID/DL
			// Splitting on both the element separator and the segment terminator yields pieces
			// such as "DAQ123 ", which become key "DAQ" and trimmed value "123". Pieces shorter
			// than three characters are skipped, and a repeated key keeps its last value.
			var vals = subfile.Split (new char[] { data_element_separator, segment_terminator });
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

		private void ConvertDates ()
		{
			var dates = (new String[] {"ExpirationDate", "Birthdate", "IssueDate"});
			string date;
			foreach (var key in dates) {
				if (_fields.TryGetValue (key, out date) && date != null) {
					date = date + date.Substring (0, 4);
					date = date.Remove (0, 4);
					_fields [key] = date;
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws if two codes map to the same name, which Parse turns into a null
		/// result.
		/// </summary>
		private void ParseFields (Dictionary<string, string> codes, bool mandatory)
		{
			if (codes == null)
				throw new ArgumentNullException ("codes");
			foreach (var key in codes.Keys) {
				string value;

				if (found_bar_codes.ContainsKey (key) && found_bar_codes.TryGetValue (key, out value)) {
					var val = codes [key];
					_fields.Add (val, value);	
				}
			}
		}

		public V01_1 () : base (18, 1)
		{
		}

		/// <summary>
		/// The header spans characters 0 to 17, the same 18 passed to BaseV01. It holds '@', the
		/// element separator, the record separator, the segment terminator, a 4-character file
		/// type, a 6-character IIN, a 2-digit version and a 2-digit entry count.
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
			if (record_separator != 0x1c && record_separator != 0x1e && record_separator != 0x36) { // precise file record separator in the 3rd position.
				throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
			}
			segment_terminator = source [3];
			file_type = source.Substring (4, 4);
			if (file_type.Trim () != "ANSI") {
				throw new ParserException ("Not ANSI");
			}
			_fields.Add ("IIN", source.Substring (8, 6));
			int vn = Convert.ToInt32 (source.Substring (14, 2));
			if (max_aamva_version_number != vn) {
				throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
			}
			// A zero or negative count is raised to 1 so that CreateDictionary still reads one
			// designator.
			number_of_entries = Convert.ToInt32 (source.Substring (16, 2));
			if (number_of_entries <= 0)
				number_of_entries = 1;
		}
	}
}
