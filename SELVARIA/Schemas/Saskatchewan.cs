/*
 * Registers jurisdiction code SK; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("SK")]
    internal class Saskatchewan : Canada
    {
    }
}
