/*
 * Arizona accepts only 10-character license numbers after whitespace removal, with a leading pair
 * 01 to 26 becoming a letter: "0512345678" gives "E12345678".
 */
namespace SELVARIA.Schemas
{
    [Schema("AZ")]
    internal class Arizona : USA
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
