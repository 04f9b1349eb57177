/*
 * Extension methods that encode strings in a reversible way. Encrypt turns text into
 * space-separated hex code units, prefixes the marker from Resources, encrypts with Rijndael under
 * the fixed key and IV held there, and returns Base64. Decrypt runs the chain backwards, and
 * IsEncrypted tests whether a string decrypts to text that starts with the marker. Each method
 * returns its input, or false, when a step throws, so callers get a value back instead of an
 * exception.
 */
using SELVARIA.Shared.ErrorHandler;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DataStore.Cryptography
{
    public static class Extensions
    {
        /// <summary>
        /// Each char becomes its UTF-16 code in uppercase hex followed by a space, so "Ab" gives
        /// "41 62 " and "" gives "". A surrogate pair comes out as two separate codes.
        /// </summary>
        public static string ToHexadecimal(this string text)
        {
            try
            {
                char[] chs = text.ToCharArray();
                StringBuilder sb = new StringBuilder();
                foreach (char ch in chs)
                {
                    int code = Convert.ToInt32(ch);
                    string hx = string.Format("{0:X}", code);
                    sb.Append(hx);
                    sb.Append(" ");
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return text;
            }
        }

        /// <summary>
        /// Reverses ToHexadecimal: "41 62 " splits into "41" and "62", giving "Ab". Codes above
        /// Char.MaxValue are rebuilt with ConvertFromUtf32. Any token that is not hex makes the
        /// whole call return its input unchanged.
        /// </summary>
        public static string FromHexadecimal(this string hexs)
        {
            try
            {
                string[] vals = hexs.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder builder = new StringBuilder();
                foreach (string hex in vals)
                {
                    int code = Convert.ToInt32(hex, 16);
                    string symbol = code > Char.MaxValue ? Char.ConvertFromUtf32(code) : ((char)code).ToString();
                    builder.Append(symbol);
                }
                return builder.ToString();
            }
            catch (Exception)
            {
                return hexs;
            }
        }
        public static string Encrypt(this string text)
        {
            byte[] result;
            try
            {
                using (var provider = Rijndael.Create())
                {
                    provider.Key = Convert.FromBase64String(Resources.Key);
                    provider.IV = Convert.FromBase64String(Resources.IV);
                    //Encrypt the input stream
                    var encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        using (var writer = new StreamWriter(cryptoStream))
                        {
                            // The encrypted plaintext is the marker followed only by hex digits
                            // and spaces; Decrypt and IsEncrypted rely on this layout.
                            writer.Write(string.Format("{0}{1}", Resources.CodeSequence, text.ToHexadecimal()));
                        }

                        // The writer and crypto stream must be disposed before ToArray, because
                        // disposal flushes the final padded block into memoryStream.
                        result = memoryStream.ToArray();
                    }
                }
                return Convert.ToBase64String(result);
            }
            catch (Exception ex)
            {
                ErrorHelper.Instance.ProcessException(ex);
                return text;
            }
        }

        public static string Decrypt(this string text)
        {
            byte[] raw = null;
            try
            {
                // Input that is not Base64 cannot have come from Encrypt, so it is returned as is
                // and no error is reported.
                raw = Convert.FromBase64String(text);
            }
            catch
            {
                return text;
            }

            try
            {
                string sret;
                using (var provider = Rijndael.Create())
                {
                    provider.Key = Convert.FromBase64String(Resources.Key);
                    provider.IV = Convert.FromBase64String(Resources.IV);
                    var decryptor = provider.CreateDecryptor(provider.Key, provider.IV);
                    using (var memoryStream = new MemoryStream(raw))
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(cryptoStream))
                    {
                        string result = reader.ReadToEnd();
                        // Plaintext without the marker is treated as not produced by Encrypt, and
                        // the original input is returned. Replace removes every occurrence of the
                        // marker, but the payload holds only digits, uppercase A-F and spaces, so
                        // only the prefix matches.
                        sret = result.StartsWith(Resources.CodeSequence) ? result.Replace(Resources.CodeSequence, string.Empty).FromHexadecimal() : text;
                    }
                }

                return sret;
            }
            catch (Exception ex)
            {
                ErrorHelper.Instance.ProcessException(ex);
                return text;
            }
        }

        /// <summary>
        /// Returns true only when the input is Base64, decrypts under the fixed key and IV, and the
        /// plaintext starts with the marker. Bad padding or any other exception gives false, with
        /// no error reported.
        /// </summary>
        public static bool IsEncrypted(this string text)
        {
            try
            {
                byte[] raw = Convert.FromBase64String(text);
                bool result = false;

                using (var provider = Rijndael.Create())
                {
                    provider.Key = Convert.FromBase64String(Resources.Key);
                    provider.IV = Convert.FromBase64String(Resources.IV);
                    var decryptor = provider.CreateDecryptor(provider.Key, provider.IV);
                    using (var memoryStream = new MemoryStream(raw))
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(cryptoStream))
                    {
                        result = reader.ReadToEnd().StartsWith(Resources.CodeSequence);
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
