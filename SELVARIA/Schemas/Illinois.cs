/*
 * Illinois accepts license numbers of 12 or more characters after whitespace removal, converting a
 * leading pair 01 to 26 to a letter.
 */
namespace SELVARIA.Schemas
{
    [Schema("IL")]
    internal class Illinois : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = this.Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 12)
                return false;

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
