/*
 * Keeps the number of remaining scans in the current user's product registry key, in a value named
 * LicenseInfo. A count is wrapped as "987654321$n$123456789" and each ASCII byte is XORed with the
 * repeating code array. The bytes are then written as dash-separated two-digit hex. Decode
 * reverses these steps and parses the middle field. ReadCount and WriteCount both swallow
 * exceptions; on failure ReadCount reports 0.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DalviVia.LicenseManager.License
{
    internal class ScanCounterProvider
    {
        const string KEY_NAME = @"LicenseInfo";

        public const int MAX_SCAN_COUNTS = 100;

        /// <summary>
        /// Opens the key.
        /// </summary>
        /// <returns></returns>
        private RegistryKey OpenKey()
        {
            return Registry.CurrentUser.OpenSubKey(RegistryEntry.ProductPath, true);
        }

        /// <summary>
        /// Encodes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private string Encode(int value)
        {
            // For value 5 the text is "987654321$5$123456789", which is 21 bytes, so the result
            // holds 21 hex pairs joined by 20 dashes.
            string data = "987654321$" + value.ToString() + "$123456789";

            byte[] buf = System.Text.Encoding.ASCII.GetBytes(data);

            //xor
            int mod = 0;
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < buf.Length; i++)
            {
                // Wraps the index so the key repeats: with a 3-byte code, bytes 0, 3, 6 and so on
                // all use code[0].
                if (mod >= code.Length) mod = 0;
                buf[i] ^= code[mod];
                builder.Append(buf[i].ToString("X2") + "-");
                mod++;
            }


            // Removes the dash left after the last pair.
            return builder.ToString().Trim(new char[] { '-' });

        }
        /// <summary>
        /// Decodes the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        private int Decode(string text)
        {
            string[] chars = text.Split(new char[] { '-' });

            byte[] buf = new byte[chars.Length];

            //xor
            int mod = 0;
            for (int i = 0; i < buf.Length; i++)
            {
                if (mod >= code.Length) mod = 0;
                // Every piece must be one hex byte; malformed text throws here, and ReadCount
                // turns that into 0.
                buf[i] = byte.Parse(chars[i], System.Globalization.NumberStyles.HexNumber);
                buf[i] ^= code[mod];
                mod++;

            }

            string data = System.Text.Encoding.ASCII.GetString(buf, 0,
                buf.Length);

            chars = data.Split(new char[] { '$' });

            // Index 1 is the count between the two '$' separators.
            return int.Parse(chars[1]);
        }
        /// <summary>
        /// Reads scans left from the registry
        /// </summary>
        /// <returns>number of scans left</returns>
        public int ReadCount()
        {
            try
            {
                using (RegistryKey key = OpenKey())
                {
                    // If the product key does not exist, OpenSubKey returns null, and this call
                    // throws into the catch below.
                    object value = key.GetValue(KEY_NAME);

                    // A missing value is treated as a fresh start, so the full allowance is stored
                    // and returned.
                    if (value == null)  // no such key
                    {
                        //write new key
                        WriteCount(ScanCounterProvider.MAX_SCAN_COUNTS);
                        return ScanCounterProvider.MAX_SCAN_COUNTS;
                    }
                    int val = Decode((string)value);
                    // Any decoded count outside 0..MAX_SCAN_COUNTS is overwritten with 0, so a
                    // value of 150 leaves no scans.
                    if (val < 0 || val > ScanCounterProvider.MAX_SCAN_COUNTS)
                    {
                        WriteCount(0);
                        return 0;
                    }
                    return val;
                }

            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void WriteCount(int count)
        {
            try
            {
                // Out-of-range counts are clamped to 0 and not to the maximum, so WriteCount(-1)
                // stores 0.
                if (count < 0 || count > ScanCounterProvider.MAX_SCAN_COUNTS)
                {
                    count = 0;
                }
                using (RegistryKey key = OpenKey())
                {
                    key.SetValue(KEY_NAME, Encode(count));
                }
            }
            catch (Exception)
            {
            }
        }

        //encode/decode key
        byte[] code = new byte[] { 0x00, 0x00, 0x00 };

    }
}
