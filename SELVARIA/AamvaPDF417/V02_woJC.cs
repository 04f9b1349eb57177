/*
 * Turns AAMVA DL/ID 2003 barcode text into named fields. Parse resets the dictionaries, reads the
 * header, lets BaseV02's CreateDictionary collect the element codes, and then maps the mandatory
 * and optional codes to field names. Any exception is logged and yields null.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;
namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2003", Priority = 1,
		Guid = "{EA020F9F-31D9-464E-8F4D-2E74DB7DBFF1}")]
	sealed class V02_woJC : BaseV02, IParser
	{
		public ParserResult Parse (string normalizedText, string scannedText)
		{
			_fields = new Dictionary<string, string> ();
			fields_desc = new Dictionary<string, string> ();
			found_bar_codes = new Dictionary<string, string> ();

			_fields.Add ("SPEC", "AAMVA DL/ID 2003");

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
		/// Dictionary.Add throws when two codes map to one name, so that input gives a null result
		/// from Parse.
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

		public V02_woJC () : base (19, 2)
		{
		}

		/// <summary>
		/// This header is 19 characters, one more than the 2000 layout, because the file type takes
		/// five characters (4 to 8). That moves the IIN to 9–14, the version to 15–16 and the entry
		/// count to 17–18. The file type and record separator are stored without any check.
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
			number_of_entries = Convert.ToInt32 (source.Substring (17, 2));
			// A zero or negative count is raised to 1.
			if (number_of_entries <= 0)
				number_of_entries = 1;
		}
	}
}
