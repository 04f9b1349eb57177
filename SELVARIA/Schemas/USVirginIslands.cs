/*
 * Registers jurisdiction code VI; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("VI")]
    internal class USVirginIslands : USA
    {
    }
}
