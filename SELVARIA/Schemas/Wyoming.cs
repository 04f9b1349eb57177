/*
 * Registers jurisdiction code WY; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("WY")]
    internal class Wyoming : USA
    {
    }
}
