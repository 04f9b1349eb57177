/*
 * Parses Common Access Card text for dependants, with the element map chosen by the constructor's
 * version. Parse seeds the fixed keys, checks the IDUS header and version character, and reads the
 * fields. It returns null for sponsor records, so only records whose IsSponsor field is 0 produce
 * a result. Height and name are reformatted only for those records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Base class for specialised parsers.
    /// </summary>
    public abstract class DependantBaseCacPaser : BaseCacPaser
    {
        /// <summary>
        /// Constructor specific for early file format.
        /// </summary>
        /// <param name="version">The specific version string.</param>
        protected DependantBaseCacPaser(string version)
            : base(version)
        {
            // Versions 1 and 2 have their own maps. Version 3 and any other value use the version
            // 3 map.
            switch (version)
            {
                case "1":
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Dependent_v1);
                    break;
                case "2":
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Dependent_v2);
                    break;
                case "3":
                default:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Dependent_v3);
                    break;
            }
        }

        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            _fields = new Dictionary<string, string>();
            _fields_desc = new Dictionary<string, string>();
            _found_bar_codes = new Dictionary<string, string>();
            _fields.Add("SPEC", "Common Access Card v" + _expectedVersion);
            _fields.Add("CountryCode", "USA");
            _fields.Add("DTYPE", "CAC");
            _source = normalizedText;

            int indentLevel = Debug.IndentLevel;

            try
            {
                Debug.IndentLevel++;
                ParseHeader(normalizedText);
                Debug.IndentLevel--;

                Debug.IndentLevel++;
                ParseText();
                // A missing or unrecognised IsSponsor value throws a ParserException, which also
                // ends in null.
                if (IsSponsor())
                {
                    return null;
                }
                ModifyHeight();
                ModifyNames();
                Debug.IndentLevel--;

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

        private void ModifyNames()
        {
            string name;
            if (_fields.TryGetValue("Name", out name))
            {
                // Every space becomes a comma and a space, so DOE JOHN becomes DOE, JOHN.
                _fields["Name"] = name.Replace(" ", ", ");
            }
        }
    }
}
