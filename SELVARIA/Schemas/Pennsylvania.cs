/*
 * Registers jurisdiction code PA; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("PA")]
    internal class Pennsylvania : USA
    {
    }
}
