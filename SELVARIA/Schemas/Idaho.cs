/*
 * Registers jurisdiction code ID; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("ID")]
    internal class Idaho : USA
    {
    }
}
