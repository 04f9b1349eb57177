/*
 * Ohio accepts only 10-character license numbers after whitespace removal and converts each of the
 * first two digit pairs separately, so "0102345678" becomes "AB345678".
 */
using System;

namespace SELVARIA.Schemas
{
    [Schema("OH")]
    internal class Ohio : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 9)
                return false;

            if (id.Length == 10)
            {
                id = Convert(id.Substring(0, 2)) + Convert(id.Substring(2, 2)) + id.Substring(4, id.Length - 4);
                return true;
            }
            return false;
        }
    }
}
