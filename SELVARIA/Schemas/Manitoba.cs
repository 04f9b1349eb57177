/*
 * Registers jurisdiction code MB; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("MB")]
    internal class Manitoba : Canada
    {
    }
}
