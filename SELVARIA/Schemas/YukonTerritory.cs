/*
 * Registers jurisdiction code YT; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("YT")]
    internal class YukonTerritory : Canada
    {
    }
}
