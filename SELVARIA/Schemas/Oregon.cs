/*
 * Registers jurisdiction code OR; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("OR")]
    internal class Oregon : USA
    {
    }
}
