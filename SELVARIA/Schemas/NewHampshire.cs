/*
 * Registers jurisdiction code NH; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("NH")]
    internal class NewHampshire : USA
    {
    }
}
