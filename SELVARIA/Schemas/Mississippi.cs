/*
 * Registers jurisdiction code MS; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("MS")]
    internal class Mississippi : USA
    {
    }
}
