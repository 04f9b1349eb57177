/*
 * Registers jurisdiction code ND; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("ND")]
    internal class NorthDakota : USA
    {
    }
}
