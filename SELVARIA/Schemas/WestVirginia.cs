/*
 * Registers jurisdiction code WV; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("WV")]
    internal class WestVirginia : USA
    {
    }
}
