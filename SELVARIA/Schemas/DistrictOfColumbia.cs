/*
 * Registers jurisdiction code DC; behavior, including postal code cleanup, comes from USA.
 */
namespace SELVARIA.Schemas
{
    [Schema("DC")]
    internal class DistrictOfColumbia : USA
    {
    }
}
