/*
 * Colorado schema for license numbers and name parts. License numbers of 2 to 8 characters have
 * their first two characters passed through Convert. Shorter or longer numbers are rejected. For
 * AAMVA PDF417 scans, an empty first, last or middle name field is filled by splitting the
 * suffix-stripped Name field on comma, dollar sign, at sign or space, into at most three pieces.
 * Other scan types use the base USA rules.
 */
using System;
using System.Linq;


namespace SELVARIA.Schemas
{
    [Schema("CO")]
    class Colorado : USA
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 2)
            {
                return false;
            }
            // Example: "AB123456" has 8 characters and is accepted. A 9-character id returns
            // false.
            if (id.Length < 9)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }
            return false;
        }

        public override bool FirstName(IdentityCardPresenter proxy, ref string fn)
        {
            ParserType enmType = proxy.ParserType;
            if (enmType == ParserType.AamvaPdf417)
            {
                string firstName = proxy.GetAnyValue("FirstName").Trim();
                string name = proxy.GetAnyValue("Name").Trim();

                name = IdentityCardPresenter.RemoveSuffix(name);

				// The first piece is taken as the first name; for example, "JOHN,Q,PUBLIC" gives
				// "JOHN". An empty Name leaves the first name empty.
				if (string.IsNullOrEmpty (firstName) && !string.IsNullOrEmpty (name))
					firstName = name.Split (new[] { ',', '$', '@', ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[0].Trim(IdentityCardPresenter.nameSeparators);

				fn = firstName;
                return true;
            }
            
            return base.FirstName(proxy, ref fn);
        }

        public override bool LastName(IdentityCardPresenter proxy, ref string ln)
        {
            ParserType enmType = proxy.ParserType;
            if (enmType == ParserType.AamvaPdf417)
            {
                string lastName = proxy.GetAnyValue("LastName").Trim();
                string name = proxy.GetAnyValue("Name").Trim();
                name = IdentityCardPresenter.RemoveSuffix(name).Trim(IdentityCardPresenter.nameSeparators);

                if (string.IsNullOrEmpty(lastName))
                {
                    // With at most three pieces, the last piece holds everything after the second
                    // separator. For example, "JOHN Q VAN DYKE" gives "VAN DYKE", and "JOHN SMITH"
                    // gives "SMITH".
                    var pieces = name.Split(new[] {',', '$', '@', ' '}, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (pieces.Length > 0)
                    {
                        lastName = pieces.Last().Trim(IdentityCardPresenter.nameSeparators);
                    }
                }

                ln = lastName;
                
                return true;
            }

            return base.LastName(proxy, ref ln);
        }

        public override bool MiddleName(IdentityCardPresenter proxy, ref string mn)
        {
            ParserType enmType = proxy.ParserType;
            if (enmType == ParserType.AamvaPdf417)
            {
                string middle = proxy.GetAnyValue("MiddleName").Trim();
                string name = proxy.GetAnyValue("Name").Trim();
                name = IdentityCardPresenter.RemoveSuffix(name).Trim(IdentityCardPresenter.nameSeparators);

                if (string.IsNullOrEmpty(middle))
                {

                    var parts = name.Split(new[] { ',', '$', '@', ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);

	                // A middle name is taken only when there are three pieces: "JOHN,Q,PUBLIC"
	                // gives "Q", while "JOHN,PUBLIC" leaves it empty.
	                if (parts.Length > 2)
	                {
		                middle = parts[1].Trim (IdentityCardPresenter.nameSeparators);
	                }

                }

                mn = middle;
                return true;
            }
            
            return base.MiddleName(proxy, ref mn);
        }
    }
}
