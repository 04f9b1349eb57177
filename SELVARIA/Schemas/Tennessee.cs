/*
 * Registers jurisdiction code TN; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("TN")]
    internal class Tennessee : USA
    {
    }
}
