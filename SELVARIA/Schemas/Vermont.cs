/*
 * Vermont derives directly from Schema but repeats USA's postal code cleanup and always returns
 * true.
 */
namespace SELVARIA.Schemas
{
    [Schema("VT")]
    internal class Vermont : Schema
    {
        public override bool PostalCode(IdentityCardPresenter proxy, ref string result)
        {
            result = SchemaHelper.CleanupUSPostalCode(result);
            return true;
        }
    }
}
