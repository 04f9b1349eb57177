/*
 * Registers jurisdiction code BC; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("BC")]
    internal class BritishColumbia : Canada
    {
    }
}
