/*
 * Registers jurisdiction code UT; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("UT")]
    internal class Utah : USA
    {
    }
}
