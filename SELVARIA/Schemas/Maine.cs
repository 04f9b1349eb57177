/*
 * Registers jurisdiction code ME; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("ME")]
    internal class Maine : USA
    {
    }
}
