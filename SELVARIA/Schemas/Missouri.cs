/*
 * Registers jurisdiction code MO; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("MO")]
    internal class Missouri : USA
    {
    }
}
