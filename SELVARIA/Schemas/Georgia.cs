/*
 * Registers jurisdiction code GA; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("GA")]
    internal class Georgia : USA
    {
    }
}
