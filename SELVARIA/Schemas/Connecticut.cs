/*
 * Registers jurisdiction code CT; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("CT")]
    internal class Connecticut : USA
    {
    }
}
