namespace SELVARIA
{
    /// <summary>
    /// Country of a jurisdiction code (the ISO 3166 name, as the ISO3166codes table holds it).
    /// </summary>
    internal static class JC
    {
        private const string Canadian = " AB BC MB NB NF LB NS NT NU ON PE QC SK YT ";
        private const string American = " AL AK AZ AR CA CO CT DE DC FL GA HI ID IL IN IA KS KY LA ME MD MA MI MN MS MO MT NE NV NH NJ NM NY NC ND OH OK OR PA RI SC SD TN TX UT VT VA WA WV WI WY GM VI DS ";

        /// <summary>
        /// Empty, never null, for an unknown code.
        /// </summary>
        public static string GetCountry(string jurisdictionCode)
        {
            if (string.IsNullOrEmpty(jurisdictionCode) || jurisdictionCode.Trim().Length != 2)
                return "";
            var key = " " + jurisdictionCode.Trim().ToUpper() + " ";
            if (Canadian.Contains(key)) return "Canada";
            if (American.Contains(key)) return "United States of America";
            return "";
        }
    }
}
