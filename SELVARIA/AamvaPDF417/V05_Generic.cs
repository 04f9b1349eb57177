/*
 * Turns AAMVA DL/ID barcode text with a 21-character header into named fields and labels the
 * result SPEC "AAMVA DL/ID 2010". The constructor builds the mandatory and optional maps from the
 * same two resources as V04_Generic. Parse then runs ParseHeader, the base CreateDictionary and
 * the two ParseFields passes in order. Any exception is logged and gives null.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;
namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2009", Priority = 1,
		Guid = "{50939890-9F36-4DB0-BE4B-1450CA39C04A}")]
	sealed class V05_Generic : AamvaPDF417, IParser
	{
		/// <summary>
		/// Reads one entry per '\n'-separated line: the tab-separated first and second columns,
		/// trimmed, become code and field name. Lines with under two columns are ignored, and a
		/// repeated code keeps its first name. A null or empty list throws ArgumentException.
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

			_fields.Add ("SPEC", "AAMVA DL/ID 2010");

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
		/// The mandatory pass runs before the optional one, and a name already present is skipped
		/// rather than overwritten, so the earlier value stays.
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

		public V05_Generic () : base (21, 5, 0)
		{
			mandatory = DataElementMap (AamvaParserResources.Aamva2D04HawaiiMandatoryElements);
			optional = DataElementMap (AamvaParserResources.Aamva2D04HawaiiOptionalElements);
		}

		/// <summary>
		/// The version at 15–16 must equal max_aamva_version_number. Non-digit text in the version
		/// or count makes Convert.ToInt32 throw FormatException, which Parse catches.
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
