/*
 * Newfoundland accepts license numbers of ten or more characters after whitespace removal, mapping
 * a leading pair 01 to 26 to a letter.
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("NF")]
    internal class Newfoundland : Canada
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 10)
                return false;

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
