/*
 * Registers jurisdiction code NB; all behavior comes from the Canada schema.
 */
namespace SELVARIA.Schemas
{
    [Schema("NB")]
    internal class NewBrunswick : Canada
    {
    }
}
