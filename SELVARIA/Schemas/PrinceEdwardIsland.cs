/*
 * Registers jurisdiction code PE; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("PE")]
    internal class PrinceEdwardIsland : Canada
    {
    }
}
