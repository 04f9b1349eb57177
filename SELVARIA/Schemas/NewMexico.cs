/*
 * Registers jurisdiction code NM; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("NM")]
    internal class NewMexico : USA
    {
    }
}
