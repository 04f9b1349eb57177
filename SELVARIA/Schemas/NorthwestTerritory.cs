/*
 * Registers jurisdiction code NT; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("NT")]
    internal class NorthwestTerritory : Canada
    {
    }
}
