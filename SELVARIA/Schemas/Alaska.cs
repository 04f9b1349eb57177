/*
 * USA schema registered under code AK, with no changes to the inherited rules.
 */
namespace SELVARIA.Schemas
{
    [Schema("AK")]
    class Alaska : USA
    {
    }
}
