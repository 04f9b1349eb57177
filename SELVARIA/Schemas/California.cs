/*
 * California schema. It takes the license number from either field, rejects numbers shorter than
 * eight characters, and passes the first two characters through Convert. Full names are split with
 * the default converter.
 */
using System;


namespace SELVARIA.Schemas
{
    [Schema("CA")]
	class California : USA
	{

        public override bool LicenseNumber (IdentityCardPresenter proxy, ref string id)
        {
            id = Trim (proxy.GetAnyValue ("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 8)
                return false;

            id = Convert (id.Substring (0, 2)) + id.Substring (2, id.Length - 2);                
            return true;
        }

	    public override FullName ParseFullName(string fullName)
	    {
		    return NameConverter.Default(fullName);
	    }
	}
}
