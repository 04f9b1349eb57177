/*
 * Florida accepts license numbers of 13 or more characters after whitespace removal, mapping a
 * leading pair 01 to 26 to a letter.
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("FL")]
    internal class Florida : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 13)
                return false;

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
