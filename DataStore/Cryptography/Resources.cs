/*
 * Holds the Base64 key and IV for the Rijndael cipher in Extensions, plus the plaintext marker.
 */
using System.Security.Cryptography;

namespace DataStore.Cryptography
{
    public class Resources
    {
        internal const string Key = "<BASE64_ENCRYPTION_KEY>";
        internal const string IV = "<BASE64_ENCRYPTION_IV>";
        internal const string CodeSequence = "cryptocode.";
    } 
}
