/*
 * Registers jurisdiction code SD; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("SD")]
    internal class SouthDakota : USA
    {
    }
}
