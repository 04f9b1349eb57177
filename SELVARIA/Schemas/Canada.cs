/*
 * Canadian schema that cleans an address by removing the city, jurisdiction and postal code copied
 * in from the card's own fields.
 */
using System;


namespace SELVARIA.Schemas
{
    class Canada : Schema
    {
        public override bool Address (IdentityCardPresenter proxy, ref string address)
        {
            address = CleanUpAddress (proxy, address);
            return true;
        }

        protected string CleanUpAddress (IdentityCardPresenter proxy, string address)
        {
            if (address == null)
                throw new ArgumentNullException ("address");
            // With no city there is no tail to remove; " " + City alone would strip every space.
            if (string.IsNullOrEmpty (proxy.City.ToString ()))
                return address.Trim (IdentityCardPresenter.nameSeparators);

            // The longest pattern is removed first, so shorter patterns cannot leave the
            // jurisdiction or postal code behind. For example, "12 MAIN ST OTTAWA ON K1A0B1"
            // becomes "12 MAIN ST".
            return
                address.Replace (" " + proxy.City + " " + proxy.JurisdictionCode + " " + proxy.PostalCode, "")
                       .Replace (" " + proxy.City + " " + proxy.JurisdictionCode, "")
                       .Replace (" " + proxy.City, "")
                       .Trim (IdentityCardPresenter.nameSeparators);
        }
    }
}
