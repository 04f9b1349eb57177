/*
 * Registers jurisdiction code SC; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("SC")]
    internal class SouthCarolina : USA
    {
    }
}
