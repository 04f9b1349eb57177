/*
 * Registers jurisdiction code AB; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("AB")]
    internal class Alberta : Canada
    {
    }
}
