/*
 * Builds a machine-bound computer ID and checks license strings against it, decoding from each
 * license the maximum product version it allows and the edition it grants. A hardware ID is read
 * once through reflection and hashed with SHA-1, and slices of that hex hash become the XOR keys
 * for encoding the running version into the computer ID and for decoding the licensed version. A
 * license has a check key before its first dash and hex cipher text after it. It is valid for an
 * edition when the check key matches one recomputed from the cipher text and the decoded version
 * is at least the running version. Every query reloads the license through LicenseProvider.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;

using DalviVia.LicenseManager.Properties;

namespace DalviVia.LicenseManager.License
{
    public static class License
    {
        /// <summary>
        /// Stays empty when the hardware ID could not be read; all hash-derived values are then
        /// computed from that empty string.
        /// </summary>
        private static readonly string _sn;

        public static int ScanRemainder 
        {
            // Each get and set goes straight to the lazily created ScanCounterProvider; no count
            // is cached in this class.
            get { return CounterProvider.ReadCount(); }
            set { CounterProvider.WriteCount(value); }
        }
        
        private static ScanCounterProvider _counterProvider;
        private static ScanCounterProvider CounterProvider
        {
            get
            {
                if (_counterProvider == null)
                {
                    _counterProvider = new ScanCounterProvider();
                }
                return _counterProvider;
            }
        }
        
        private static string HID
        {
            get
            {
                // Takes the first five hex characters of the SHA-1 of the hardware ID, e.g. a hash
                // starting "3A9F0C" gives "3A9F0". The result is both the visible prefix of the
                // computer ID and the XOR key for the version.
                return ComputeHash(_sn).Substring(0, 5);
            }
        }

        private static string ProductNameID
        {
            get
            {
                return Resources.Tag.ToUpperInvariant();
            }
        }

        private static string ProductVersionID
        {
            get
            {
                var ver = Application.ProductVersion;

                var key = GetVersionKey();
                
                // Each dotted part of the version is parsed as a byte and XORed with one key
                // digit, so a part above 255 or more than five parts throws.
                var hevn = GetVersion(ver, key);

                // Formats the first four bytes as two dash-separated pairs of two-digit hex, e.g.
                // 0x01, 0x02, 0x0A, 0x03 give "0102-0A03", so the version needs at least four
                // parts.
                return String.Format("{0:X2}{1:X2}-{2:X2}{3:X2}", hevn[0], hevn[1], hevn[2], hevn[3]);
            }
        }

        private static string ProductID
        {
            get
            {
                return String.Format("{0}-{1}", ProductNameID, ProductVersionID);
            }
        }

        private static string LicenseID
        {
            get
            {
                // The license is read afresh from the file on every access.
                return LicenseProvider.Load();
            }
        }

        internal static ProductEdition? Edition
        {
            get
            {
                var licID = LicenseID;
                // General is tested first, so a license valid for both editions reports General.
                if (IsValid(licID, ProductEdition.General))
                    return ProductEdition.General;
                if (IsValid(licID, ProductEdition.Plus))
                    return ProductEdition.Plus;
                // Null means the license matches neither edition, which includes having no license
                // loaded.
                return null;

            }
        }

        public static string ComputerID
        {
            get
            {
                // The result has the shape HID-tag-XXXX-XXXX.
                return String.Format("{0}-{1}", HID, ProductID);
            }
        }

        static License()
        {
            _sn = string.Empty;
            try
            {
                // The hardware ID comes from a separately loaded helper assembly through
                // reflection. Any failure, from a missing assembly to a missing method, leaves _sn
                // empty instead of failing the type initializer.
                Assembly curr = Assembly.Load("IntelliLockHelper");
                Type typ = curr.GetType("IntelliLockhelper.IntelliLockInj");
                
                _sn = (string)typ.InvokeMember("getHardwareID",
                            System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public,
                            null,
                            null,
                            null);
            }
            catch (Exception)
            {
                _sn = string.Empty;
            }
        }

        private static string GetVersionKey()
        {            
            return HID;
        }

        private static byte[] GetVersion(string text, string key)
        {
            // Key digits are single hex characters with values 0-15, so only the low four bits of
            // each part change, e.g. part 3 with key digit 'A' gives 3 ^ 10 = 9.
            var ar_t = text.Split('.').Select(n => Byte.Parse(n)).ToArray();
            var key_t = key.ToCharArray().Select(n => Byte.Parse(n.ToString(), System.Globalization.NumberStyles.HexNumber)).ToArray();

            for (int i = 0; i < ar_t.Length; i++)
                ar_t[i] = (byte)(ar_t[i] ^ key_t[i]);
            
            return ar_t;
        }

        private static string GetMaxVersionCipherText()
        {
            return GetMaxVersionCipherText(LicenseID);
        }

        /// <summary>
        /// Max version of the plug-in is encoded with XOR cipher
        /// </summary>
        /// <returns>string encoded in HEX with '-' symbols removed</returns>
        private static string GetMaxVersionCipherText(string licenseID)
        {
            // Takes everything after the first dash and removes the remaining dashes. A license
            // without a dash throws here, and the callers catch that.
            return licenseID.Split(new[] { '-' }, 2)[1].Replace("-", string.Empty);
        }

        private static string GetMaxVersionHKey(string licenseID)
        {
            // The text before the first dash is the check key compared in IsValid.
            return licenseID.Split(new[] { '-' })[0];
        }
        
        private static string GetMaxVersionKey(ProductEdition edition)
        {
            // Picks characters of the SHA-1 of HID at positions chosen by the edition filter and
            // keeps the first five, so General and Plus get different keys on the same machine.
            var keyChars = EditionFunc(ComputeHash(HID), edition).Take(5);
            var str = new StringBuilder();

            foreach (var c in keyChars)
                str.Append(c);
            
            return str.ToString();
        }

        private static string GetMaxVersionHKey(string maxVersionKey, string maxVersion)
        {
            var key_t = maxVersionKey.ToCharArray().Select(n => Byte.Parse(n.ToString(), System.Globalization.NumberStyles.HexNumber)).ToArray();
            var ar_t = maxVersion.ToCharArray().Where(c => c != '-').Select(n => Byte.Parse(n.ToString(), System.Globalization.NumberStyles.HexNumber)).ToArray();

            var hkey = new StringBuilder();
            // Each key digit is XORed with a cipher digit taken from the end backwards and written
            // as one hex digit, e.g. 7 ^ 0xC gives "B". The check key therefore has as many digits
            // as the edition key.
            for (int i = 0; i < key_t.Length; ++i)
            {
                hkey.Append(string.Format("{0:X}", key_t[i] ^ ar_t[ar_t.Length - i - 1]));
            }
            return hkey.ToString();
        }

        private static IEnumerable<char> EditionFunc(IEnumerable<char> chars, ProductEdition edition)
        {
            // n*n + 2n + 1 = (n+1)^2 is divisible by 3 only when n+1 is, so Plus keeps positions
            // 2, 5, 8 and so on. The General filter n(n+2) keeps positions 0, 1, 3, 4, 6 and so
            // on.
            if (edition == ProductEdition.Plus)
            {
                return chars.Where((c, n) => (2 * n + n * n + 1) % 3 == 0);
            }
            return chars.Where((c, n) => (2 * n + n * n) % 3 == 0);
        }

        private static byte[] GetMaxVersion()
        {
            var text = GetMaxVersionCipherText();
            // Edition.Value throws when no edition matches, and every caller catches this.
            var key = GetMaxVersionKey(Edition.Value);
            return GetMaxVersion(text, key);
        }

        private static byte[] GetMaxVersion(string text, string key)
        {
            // Only the first six hex characters of the cipher text are decoded, which yields a
            // three-part version.
            var ar_t = new byte[]
            {
                byte.Parse(text.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                byte.Parse(text.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                byte.Parse(text.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)
            };
            var key_t = key.ToCharArray().Select(n => Byte.Parse(n.ToString(), System.Globalization.NumberStyles.HexNumber)).ToArray();

            for (int i = 0; i < ar_t.Length; i++)
                ar_t[i] = (byte)(ar_t[i] ^ key_t[i]);

            return ar_t;
        }

        private static bool CompareVersions(byte[] version1, byte[] version2)
        {
            // Compares lexicographically over the length of version1 and returns true when
            // version1 is greater than or equal to version2. For example, {2,1,0} against {2,0,9}
            // returns true at the second part. version2 must be at least as long as version1, or
            // indexing throws.
            for (int i = 0; i < version1.Length; i++)
            {
                if (version1[i] > version2[i])
                    return true;
                if (version1[i] < version2[i])
                    return false;
            }
            return true;
        }

        private static string ComputeHash(string data)
        {
            // ASCII encoding replaces non-ASCII characters before hashing; the result is 40
            // uppercase hex characters.
            var ecodedData = Encoding.ASCII.GetBytes(data);
            var hashstring = new SHA1Managed();
            var hashBytes = hashstring.ComputeHash(ecodedData);
            var strBuilder = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                strBuilder.Append(String.Format("{0:X2}", hashBytes[i]));
            }
            return strBuilder.ToString();
        }

        public static string MaxVersion
        {
            get
            {
                try
                {
                    var hevn = GetMaxVersion();
                    return string.Join(".", hevn.Select(n => n.ToString()).ToArray());
                }
                catch
                {
                    // Any failure, such as no license or a license matching no edition, is
                    // reported as "NONE".
                    return "NONE";
                }
            }            
        }

        public static bool IsExpired(string version)
        {
            try
            {
                var max = GetMaxVersion();
                var ver = version.Split('.').Select(n => Byte.Parse(n)).ToArray();
                // Expired means the licensed maximum is lower than the given version; unparsable
                // input or no valid license also counts as expired.
                return !CompareVersions(max, ver);
            }
            catch
            {
                return true;
            }
        }

        public static bool IsRegistered()
        {
            string licID = LicenseID;
            if (string.IsNullOrEmpty(licID))
                return false;
            return IsValid(licID);
        }

        public static bool IsValid(string licenseID)
        {
            // Plus is checked first here, unlike in Edition, but only a yes or no is returned.
            return IsValid(licenseID, ProductEdition.Plus) || IsValid(licenseID, ProductEdition.General);
        }

        private static bool IsValid(string licenseID, ProductEdition edition)
        {
            try
            {
                var text = GetMaxVersionCipherText(licenseID);
                var hkey = GetMaxVersionHKey(licenseID);
                var key = GetMaxVersionKey(edition);

                var correctKey = GetMaxVersionHKey(key, text);
                // The comparison is case-insensitive, so a check key entered in lowercase still
                // matches.
                var equal = String.Equals(correctKey, hkey, StringComparison.OrdinalIgnoreCase);

                var hevn = GetMaxVersion(text, key);
                // Only the first three parts of the running version are compared, because the
                // decoded maximum has three bytes.
                var ver = Application.ProductVersion.Split('.').Select(n => Byte.Parse(n)).ToArray();

                // Both conditions must hold: a correct check key whose decoded maximum is below
                // the running version still fails.
                return CompareVersions(hevn, ver) && equal;
            }
            catch(Exception)
            {
                return false;
            }            
        }

        //License
        public static ExpiriedProgam IsLicenseNearExpirience()
        {
            string lisenceID = LicenseID;
            // With no license, the default object is not expired, so IsNecessaryUpdate on it
            // returns false.
            if (string.IsNullOrEmpty(lisenceID))
                return new ExpiriedProgam();
            return getMessageAboutExpirience(lisenceID);
        }
       
        private static ExpiriedProgam getMessageAboutExpirience(string licenseID)
        {
            ExpiriedProgam expirPrg = new ExpiriedProgam(); 
            try 
            { 
                var text = GetMaxVersionCipherText(licenseID);
                var key = GetMaxVersionKey(Edition.Value);
                var hevn = GetMaxVersion(text, key);

                DateTime licenceTime = new DateTime(2009, 12, 1);
                // The second decoded byte is read as a number of months counted from a fixed base
                // date.
                int workTime = hevn[1];
                long nowTime = DateTime.Now.Ticks - licenceTime.Ticks;
                // Elapsed ticks are wrapped in a DateTime counted from year 1, so Year-1 and
                // Month-1 give roughly the whole months elapsed. For example, 14 months and some
                // days gives year 2, month 3, and diff = 2 + 12 = 14.
                DateTime tmp = new DateTime(nowTime);

                int diff = tmp.Month - 1 + ((tmp.Year - 1) * 12);

                // Exactly one month left is the almost-expired window, and restDay then counts
                // days until the base date plus workTime months.
                if (workTime - diff == 1)
                { 
                    DateTime prolongation = licenceTime.AddMonths(workTime);
                    DateTime currentTime = DateTime.Now; 
                    int restDay = prolongation.Subtract(currentTime).Days;
                    expirPrg.restDay = restDay;
                    expirPrg.state = ExpirProgam.AlmostExpiried;
                }
                else 
                { 
                    // A workTime at or below the elapsed months means expired; more than one month
                    // left means not expired.
                    if (workTime <= diff) 
                         expirPrg.state = ExpirProgam.Expiried; 
                    else 
                         expirPrg.state = ExpirProgam.NotExpiried; 
                }

                return expirPrg; 
            }
            catch 
            {
                // Any failure, including a license matching no edition, yields not expired, so a
                // bad license produces no expiry warning.
                expirPrg.state = ExpirProgam.NotExpiried;
                return expirPrg;
            }
        }

        public static void WarningMessage()
        {
            MessageBox.Show("This feature is only available in WizzForms Plus Edition.", "Warning!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
