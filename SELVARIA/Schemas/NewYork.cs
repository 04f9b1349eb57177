/*
 * New York accepts only 20-character license numbers after whitespace removal; lengths 9 to 19 and
 * above 20 also return false. A leading pair 01 to 26 becomes a letter.
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("NY")]
    internal class NewYork : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 9)
                return false;

            if (id.Length == 20)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }
            return false;
        }
    }
}
