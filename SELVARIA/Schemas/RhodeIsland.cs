/*
 * Registers jurisdiction code RI; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("RI")]
    internal class RhodeIsland : USA
    {
    }
}
