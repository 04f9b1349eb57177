/*
 * US base schema: PostalCode always reformats the incoming ref value and returns true.
 */
namespace SELVARIA.Schemas
{
    internal class USA : Schema
    {
        public override bool PostalCode(IdentityCardPresenter proxy, ref string result)
        {
            result = SchemaHelper.CleanupUSPostalCode(result);
            return true;
        }
    }
}
