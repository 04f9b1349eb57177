/*
 * Registers jurisdiction code OK; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("OK")]
    internal class Oklahoma : USA
    {
    }
}
