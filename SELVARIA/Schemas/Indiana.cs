/*
 * Indiana accepts only 11-character license numbers after whitespace removal, with a leading pair
 * 01 to 26 becoming a letter: "03123456789" gives "C123456789".
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("IN")]
    internal class Indiana : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 10)
                return false;

            if (id.Length == 11)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }
            return false;
        }
    }
}
