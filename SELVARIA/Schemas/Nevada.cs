/*
 * Registers jurisdiction code NV; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("NV")]
    internal class Nevada : USA
    {
    }
}
