/*
 * USA schema registered under code AR, with no changes to the inherited rules.
 */
namespace SELVARIA.Schemas
{
    [Schema("AR")]
	class Arkansas : USA
	{       
	}
}
