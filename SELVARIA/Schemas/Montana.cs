/*
 * Registers jurisdiction code MT; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("MT")]
    internal class Montana : USA
    {
    }
}
