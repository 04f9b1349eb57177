/*
 * Registers jurisdiction code QC; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("QC")]
    internal class Quebec : Canada
    {
    }
}
