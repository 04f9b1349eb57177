/*
 * Parses DoD/Uniformed Services civilian ID card text that starts with IDCV. The header check
 * records the character at index 4 as the card version. The inherited ParseText then reads the
 * fields after the nine header characters, and ModifyHeight reformats the height. Only after that
 * are SPEC, CountryCode and DTYPE added. Any exception ends in null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    ///     CAC PDF417 civilian ID card specialized parser
    /// </summary>
    [CACPDF417Parser("DoD/Uniformed Services Civilian ID Card", Priority = 1, Guid = "{B6106BA0-B704-4FE0-B92C-EB0D2D54FA50}"
        )]
    public class CacPdf417Civil : CivilBaseCacPaser
    {
        public CacPdf417Civil()
            : base("3")
        {
        }
    }

    public abstract class CivilBaseCacPaser : BaseCacPaser
    {
        private String _version;

        /// <summary>
        /// Every version branch loads the same civilian element map, so the constructor argument
        /// only sets _expectedVersion.
        /// </summary>
        protected CivilBaseCacPaser(string version)
            : base(version)
        {
            switch (version)
            {
                case "1":
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_DoD_Civilian_ID_Card);
                    break;
                case "2":
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_DoD_Civilian_ID_Card);
                    break;
                case "3":
                default:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_DoD_Civilian_ID_Card);
                    break;
            }
        }


        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            _fields_desc = new Dictionary<string, string>();
            _found_bar_codes = new Dictionary<string, string>();
            _source = normalizedText;
            int indentLevel = Debug.IndentLevel;
            try
            {
                Debug.IndentLevel++;
                ParseHeader(normalizedText);
                Debug.IndentLevel--;

                Debug.IndentLevel++;
                ParseText();
                ModifyHeight();
                Debug.IndentLevel--;
                // Added after the elements, so an element with one of these names makes this Add
                // throw. The version shown comes from the header, not from the constructor.
                _fields.Add("SPEC", "DoD/Uniformed Services Civilian ID Card v" + _version);
                _fields.Add("CountryCode", "USA");
                _fields.Add("DTYPE", "CAC");

                return new ParserResult(new IdentityCardPresenter(_fields), _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException pe)
            {
                Error(indentLevel, pe);
            }
            catch (Exception polaEx)
            {
                Error(indentLevel, polaEx);
            }
            return null;
        }

        protected override void ParseHeader(string source)
        {
            if (!source.StartsWith("IDCV"))
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }
            // The version character is taken from the text rather than compared with
            // _expectedVersion. Text that is exactly IDCV throws here.
            _version = source.Substring(4, 1);
        }
    }
}
