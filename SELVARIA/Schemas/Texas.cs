/*
 * Registers jurisdiction code TX; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("TX")]
    internal class Texas : USA
    {
    }
}
