/*
 * Registers jurisdiction code NU; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("NU")]
    internal class Nunavut : Canada
    {
    }
}
