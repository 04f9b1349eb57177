using System.Security.Cryptography;

namespace DataStore.Cryptography
{
    public class Resources
    {
        internal const string First = "<BASE64_ENCRYPTION_KEY>";
        internal const string Second = "<BASE64_ENCRYPTION_IV>";
        internal const string CodeSequence = "cryptocode.";
    } 
}
