/*
 * Decides whether a US licence number has a plausible shape for its issuing jurisdiction. On first
 * use the static constructor builds rule objects from the assembly's types marked with
 * IdFormatRuleAttribute. It then reads a tab-separated format table from resources and links each
 * row to a rule by name. Run calls Check, which takes the rows for the card's jurisdiction and
 * either asks their rule objects or compares the number with their character patterns. A null
 * outcome means the card was not judged; false adds the INVALIDNUMFORMAT issue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELVARIA.Functional;

namespace SELVARIA.IDFormatValidity
{
    public class CheckIDFormat : ILicenseAnalyzer
    {
        private static readonly List<IDFormat> _formats;

        // by-country rule collection.
        private static readonly List<RuleInfo> _rules;

        static CheckIDFormat()
        {
            // Rules load first because LoadFormats looks up each row's rule name in _rules; while
            // _rules is still null, that lookup would throw on the first table row.
            _rules = LoadCustomRules();
            _formats = LoadFormats();
        }

        private static List<RuleInfo> LoadCustomRules()
        {
            // Each marked type is created by full name through its parameterless constructor and
            // cast to ICheckIdFormat. Its short type name, such as USA_CT_0, is what the table's
            // fifth column must hold, compared without regard to case.
            return Assembly.GetExecutingAssembly().GetTypes()
                .Select(type => new
                {
                    type,
                    attr = (IdFormatRuleAttribute)Attribute.GetCustomAttribute(type, typeof(IdFormatRuleAttribute))
                }).Where(c => c.attr != null && c.type.FullName != null)
                .Select(c => new RuleInfo(
                    (ICheckIdFormat)Assembly.GetExecutingAssembly().CreateInstance(c.type.FullName), c.type.Name))
                .ToList();
        }

        private static List<IDFormat> LoadFormats()
        {
            var formats = new List<IDFormat>();

            // The first line is a header and is skipped. The columns are jurisdiction, an optional
            // year (null when not a number), type, pattern and rule name.
            foreach (
                var line in
                    AamvaParserResources.IDFormat.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Skip(1)
                        .Where(l => !string.IsNullOrEmpty(l)))
            {
                var fields = line.Split('\t');
                if (fields.Length < 2)
                {
                    continue;
                }

                var jc = fields[0].Trim();
                int parsedYear;
                int? year = int.TryParse(fields[1].Trim(), out parsedYear) ? parsedYear : (int?)null;
                var type = fields[2].Trim();
                // Dashes and spaces are stripped to match the normalised number in
                // MatchFormatPattern, so "*****-*****" becomes ten asterisks.
                var pattern = fields[3].Replace("-", "").Replace(" ", "").Trim();
                var ruleName = fields[4].Trim();

                // With no matching name, FirstOrDefault gives a default RuleInfo whose Instance is
                // null, which Check treats as a row without a rule.
                var rule = _rules.FirstOrDefault(r => r.RuleName.Equals(ruleName, StringComparison.InvariantCultureIgnoreCase));

                formats.Add(new IDFormat
                {
                    JC = jc,
                    Year = year,
                    Type = type,
                    Format = pattern,
                    Rule = rule
                });
            }

            return formats;
        }

        private static bool? Check(IAamvaDriverLicense lic, string countryCode = null)
        {
            var licNum = lic.LicenseNumber.Encoded().Return(default(string));
            var jc = lic.IssuedBy.EncodedOrInferred().Return(default(string));
            // An explicit countryCode wins over the card's own; with neither, the card counts as
            // USA.
            var cc = countryCode ?? lic.CountryCode.EncodedOrInferred().Return(default(string)) ?? "USA";

            // only support USA credential
            if (!string.IsNullOrEmpty(cc) && cc != "USA")
            {
                return null;
            }

            if (jc == null)
            {
                return null;
            }

            var matchedRecords = IDFormat.Find(_formats, jc);

            // Check JC has rule function
            var jcHasRule = matchedRecords.Any(f => f.Rule.Instance != null);
            // A rule returning null counts as no match. Once any row has a rule, the answer is
            // true only if some rule returns true, and the pattern rows are not consulted.
            var matchByRule = matchedRecords.Select(f => f.Rule.Instance?.Check(lic)).Any(r => r.HasValue && r.Value);

            if (jcHasRule)
            {
                return matchByRule;
            }

            if (licNum != null)
            {
                // If no rows exist for the jurisdiction this yields false, not null, so the card
                // is reported invalid.
                return MatchFormatPattern(licNum, matchedRecords);
            }

            return default(bool?);
        }

        /// <summary>
        /// format: *****-*****
        /// License:     S0425-19145 --> format matched. 
        /// License: L00000000189 --> doesn't match
        /// </summary>
        private static bool? MatchFormatPattern(string licenseNumber, IEnumerable<IDFormat> formats)
        {
            // Only patterns as long as the normalised number are compared, and one
            // position-by-position match is enough. For example, a ten-character pattern never
            // matches L00000000189.
            var normalized = licenseNumber.Replace("-", "").Replace(" ", "");

            return formats.Where(f => f.Format.Length == normalized.Length)
                .Select(item => item.Format.Zip(normalized.ToCharArray(), Tuple.Create)).Any(MatchPattern);
        }

        /// <summary>
        /// Each pair is (pattern char, licence char). '*' on either side matches anything, a letter
        /// matches any letter and a digit any digit. Any other pair must be the same space or dash.
        /// So pattern A1B2 accepts X9Y0 but rejects 19Y0.
        /// </summary>
        private static bool MatchPattern(IEnumerable<Tuple<char, char>> zipped)
        {
            foreach (var tuple in zipped)
            {
                var format = tuple.Item1;
                var licNum = tuple.Item2;
                if (format == '*' || licNum == '*')
                {
                    continue;
                }

                if (char.IsLetter(format) && char.IsLetter(licNum))
                {
                    continue;
                }

                if (char.IsDigit(format) && char.IsDigit(licNum))
                {
                    continue;
                }

                switch (format)
                {
                    case ' ' when format == licNum:
                    case '-' when format == licNum:
                        continue;
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Issues is set only for a definite false and stays null for true or not judged.
        /// </summary>
        public LicenseAnalyzerResult Run(IAamvaDriverLicense idCard, string countryCode = null)
        {
            var checkRes = Check(idCard, countryCode);
            return new LicenseAnalyzerResult
            {
                Validated = checkRes.HasValue,
                IsValid = checkRes,
                Issues = (checkRes.HasValue && !checkRes.Value) ? new[] { "INVALIDNUMFORMAT" } : null
            };
        }
    }
}
