/*
 * Parses the text of a Common Access Card barcode for sponsor cards. The constructor picks a
 * fixed-width field layout by version, and Parse runs the base class steps in order. Parse checks
 * the "IDUS" header and version, cuts the text into fields, returns null for non-sponsor cards,
 * reformats the height and wraps the fields in a result. Every exception is caught and also gives
 * null.
 */
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    ///     An example of usage as CAC PDF417 sponsor specialized parser
    /// </summary>
    [CACPDF417Parser("Common Access Card v3", Priority = 1, Guid = "{CAEE6508-805A-4E05-B3E1-4D32F48A65B1}")]
    public class CacPdf417SponsorV3 : SponsorBaseCacPaser
    {
        /// <summary>
        /// constructor.
        /// </summary>
        public CacPdf417SponsorV3()
            : base("3")
        {
        }
    }

    public abstract class SponsorBaseCacPaser : BaseCacPaser
    {
        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="version">The specific version string.</param>
        protected SponsorBaseCacPaser(string version)
            : base(version)
        {
            // The layout is fixed at construction and read by ParseText; any version other than
            // "1" or "2" falls back to the version 3 layout.
            switch (version)
            {
                case "1":
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Sponsor_V1);
                    break;
                case "2":
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Sponsor_V2);
                    break;
                case "3":
                default:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Sponsor_V3);
                    break;
            }
        }

        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            // Fresh dictionaries on each call let one instance parse several cards; reusing them
            // would make the Add calls throw on repeated keys.
            _fields = new System.Collections.Generic.Dictionary<string, string>();
            _fields_desc = new System.Collections.Generic.Dictionary<string, string>();
            _found_bar_codes = new System.Collections.Generic.Dictionary<string, string>();
            // Fields are added up front, so the result is the same whatever the card's header
            // holds.
            _fields.Add("SPEC", "Common Access Card v" + _expectedVersion);
            _fields.Add("CountryCode", "USA");
            _fields.Add("DTYPE", "CAC");
            _source = normalizedText;
            // Saved so Error can reset the debug indent if a step throws partway through.
            int indentLevel = System.Diagnostics.Debug.IndentLevel;
            try
            {
                System.Diagnostics.Debug.IndentLevel++;
                ParseHeader(normalizedText);
                System.Diagnostics.Debug.IndentLevel--;

                System.Diagnostics.Debug.IndentLevel++;
                ParseText();
                // Returns null when the card is not a sponsor card; an IsSponsor value other than
                // "0" or "1" throws.
                if (!IsSponsor())
                {
                    return null;
                }
                ModifyHeight();
                System.Diagnostics.Debug.IndentLevel--;

                return new ParserResult(new IdentityCardPresenter(_fields), System.Linq.Enumerable.ToArray(_fields.Keys), _failed.ToArray());
            }
            catch (ParserException pe)
            {
                Error(indentLevel, pe);
            }
            catch (System.Exception polaEx)
            {
                Error(indentLevel, polaEx);
            }
            // Reached only after a caught exception, so callers see a failed parse the same way as
            // a non-sponsor card.
            return null;
        }
    }
}
