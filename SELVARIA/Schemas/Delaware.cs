/*
 * Registers jurisdiction code DE; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("DE")]
    internal class Delaware : USA
    {
    }
}
