/*
 * Registers jurisdiction code GM; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("GM")]
    internal class Guam : USA
    {
    }
}
