/*
 * Parses a text whose "@" header carries "AAMVA" as its file type, with its own layout. The
 * element separator sits at 1, the segment terminator at 2, a one-digit version at 9 and the entry
 * count at 15-16. Parse runs ParseHeader, the base class's CreateDictionary, and ParseFields for
 * the mandatory map and then the optional map. Any exception is logged and yields null. No IIN is
 * added here.
 */
using System;
using SELVARIA;
using SELVARIA.aamva_parser;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority = 3, JC = "AR", Guid = "{73322AF3-15AC-4ED3-9B2B-22B89C875FF4}")]
    sealed class V01_Aamva10_AR : BaseV01, IParser
    {
        #region Parse

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");
            source = normalizedText;
            // The level is saved before the try because an exception between an increment and its
            // decrement leaves it raised.
            int indentLevel = Debug.IndentLevel;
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

                return new ParserResult(new IdentityCardPresenter(_fields),
                    _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException ex)
            {
                AamvaPDF417.Error(indentLevel, ex);
                return null;
            }
            catch (System.Exception ex)
            {
                AamvaPDF417.Error(indentLevel, ex);
                return null;
            }
        }
        /// <summary>
        /// Moves the first four characters of each present date to the end, so "ABCD1234" becomes
        /// "1234ABCD". A value shorter than four characters throws.
        /// </summary>
        private void ConvertDates()
        {
            string[] dates = { "ExpirationDate", "Birthdate", "IssueDate" };
            foreach (var date in dates)
            {
                string tmpDate;
                if (_fields.TryGetValue(date, out tmpDate) && tmpDate != null)
                {
                    tmpDate += tmpDate.Substring(0, 4);
                    tmpDate = tmpDate.Remove(0, 4);
                    _fields[date] = tmpDate;
                }
            }
        }

        #endregion

        #region Parse Body

        /// <summary>
        /// A null map throws ArgumentNullException. Otherwise each code found in the scan is added
        /// under its mapped name, and Add throws if that name is already present.
        /// </summary>
        void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            if (codes == null)
            {
                throw new ArgumentNullException("codes");
            }
            foreach (var code in codes.Keys)
            {
                string strValue;
                if (found_bar_codes.ContainsKey(code) && found_bar_codes.TryGetValue(code, out strValue))
                {
                    string fieldName = codes[code];
                    _fields.Add(fieldName, strValue);
                }
            }
        }

        #endregion

        #region Parse Header

        public V01_Aamva10_AR()
            : base(17, 1)
        {
        }

        #endregion

        #region Parse Header

        /// <summary>
        /// Position 3 is not read, and no record separator is stored here.
        /// </summary>
        void ParseHeader()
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
            segment_terminator = source[2];
            file_type = source.Substring(4, 5); // AAMVA
            // Compared without trimming, so the five characters must be exactly "AAMVA".
            if (file_type != "AAMVA")
            {
                throw new ParserException("Not AAMVA36");
            }

            // A single digit at index 9, which must equal max_aamva_version_number.
            if (max_aamva_version_number != Convert.ToInt32(source.Substring(9, 1)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }

            // A count of zero or less becomes 1.
            number_of_entries = Convert.ToInt32(source.Substring(15, 2));
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }

        #endregion
    }
}
