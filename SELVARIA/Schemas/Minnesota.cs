/*
 * Minnesota requires at least 13 characters after whitespace removal. Above 13, the last two
 * characters move to the front before conversion, so "A12345678901205" becomes "05A123456789012"
 * and then "EA123456789012".
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("MN")]
    internal class Minnesota : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 13)
                return false;

            if (id.Length > 13)
            {
                id = id.Substring(id.Length - 2, 2) + id.Substring(0, id.Length - 2);
            }

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
