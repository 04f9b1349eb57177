/*
 * Alabama schema. A license number must be exactly eight characters after whitespace removal, and
 * its first two digits are mapped to a letter by Convert. Each name part is taken by matching the
 * "Name" value against namePattern, with the regex re-run in every method. When the value does not
 * fit, the method defers to the inherited member.
 */
using System.Text.RegularExpressions;

namespace SELVARIA.Schemas
{
    [Schema("AL")]
    internal class Alabama : USA
    {
        /// <summary>
        /// Needs exactly five comma-separated parts in the order first, middle, prefix, last,
        /// suffix, where only first and last must be nonempty. For example, "JOHN,PAUL,,DOE,JR"
        /// gives an empty prefix and suffix "JR".
        /// </summary>
        const string namePattern = @"^(?<fn>[^,]+),(?<mn>[^,]*),(?<prefix>[^,]*),(?<ln>[^,]+),(?<suffix>[^,]*)$";

        /// <summary>
        /// The ref value is replaced by the trimmed number even when false is returned. Only a
        /// length of eight succeeds, so "12345678" becomes "L345678" because Convert maps 12 to
        /// 'L'.
        /// </summary>
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 7)
                return false;

            if (id.Length == 8)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }
            return false;
        }

        public override bool FirstName(IdentityCardPresenter proxy, ref string fn)
        {
            var match = System.Text.RegularExpressions.Regex.Match(proxy.GetAnyValue("Name"), namePattern);
            if (match.Success)
            {
                fn = match.Groups["fn"].Value;
                return true;
            }

            return base.FirstName(proxy, ref fn);
        }

        public override bool LastName(IdentityCardPresenter proxy, ref string ln)
        {
            var match = System.Text.RegularExpressions.Regex.Match(proxy.GetAnyValue("Name"), namePattern);
            if (match.Success)
            {
                ln = match.Groups["ln"].Value;
                return true;
            }
            return base.LastName(proxy, ref ln);
        }

        public override bool MiddleName(IdentityCardPresenter proxy, ref string mn)
        {
            var match = System.Text.RegularExpressions.Regex.Match(proxy.GetAnyValue("Name"), namePattern);
            if (match.Success)
            {
                // An empty middle part, as in "JOHN,,,DOE,", still counts as a match and returns
                // true with an empty string.
                mn = match.Groups["mn"].Value;
                return true;
            }
            return base.MiddleName(proxy, ref mn);
        }

        public override bool NameSuffix(IdentityCardPresenter proxy, ref string result)
        {
            var match = System.Text.RegularExpressions.Regex.Match(proxy.GetAnyValue("Name"), namePattern);
            if (match.Success)
            {
                result = match.Groups["suffix"].Value;
                return true;
            }

            return base.NameSuffix(proxy, ref result);
        }

        public override bool NamePrefix(IdentityCardPresenter proxy, ref string result)
        {
            var match = System.Text.RegularExpressions.Regex.Match(proxy.GetAnyValue("Name"), namePattern);
            if (match.Success)
            {
                result = match.Groups["prefix"].Value;
                return true;
            }

            return base.NamePrefix(proxy, ref result);
        }
    }
}
