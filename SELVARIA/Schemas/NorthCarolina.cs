/*
 * Registers jurisdiction code NC; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("NC")]
    internal class NorthCarolina : USA
    {
    }
}
