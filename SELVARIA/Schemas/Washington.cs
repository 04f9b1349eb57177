/*
 * Registers jurisdiction code WA; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("WA")]
    internal class Washington : USA
    {
    }
}
