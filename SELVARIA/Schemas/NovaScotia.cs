/*
 * Registers jurisdiction code NS; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("NS")]
    internal class NovaScotia : Canada
    {
    }
}
