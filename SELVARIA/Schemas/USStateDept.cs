/*
 * Registers jurisdiction code DS; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("DS")]
    internal class USStateDept : USA
    {
    }
}
