/*
 * Registers jurisdiction code IA; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("IA")]
    internal class Iowa : USA
    {
    }
}
