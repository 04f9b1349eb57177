/*
 * Ontario accepts license numbers of 15 or more characters after whitespace removal, mapping a
 * leading pair 01 to 26 to a letter.
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("ON")]
    internal class Ontario : Canada
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 15)
                return false;

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
