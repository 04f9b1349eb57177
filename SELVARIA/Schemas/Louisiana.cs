/*
 * Registers jurisdiction code LA; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("LA")]
    internal class Louisiana : USA
    {
    }
}
