/*
 * Kansas accepts only 10-character license numbers after whitespace removal, with a leading pair
 * 01 to 26 becoming a letter: "1112345678" gives "K12345678".
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("KS")]
    internal class Kansas : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 9)
                return false;

            if (id.Length == 10)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }
            return false;
        }
    }
}
