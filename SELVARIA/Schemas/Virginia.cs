/*
 * Registers jurisdiction code VA; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("VA")]
    internal class Virginia : USA
    {
    }
}
