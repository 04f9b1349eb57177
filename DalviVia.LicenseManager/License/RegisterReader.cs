/*
 * Reads string values from the Windows registry through direct advapi32 P/Invoke calls.
 * GetWindowsGuid and Read follow the same steps. They open a key with read access and query one
 * value into a 1024-character buffer. If that query fails, they reopen the key with the 64-bit
 * view flag and query once more. Success on either try returns the buffer's text, and every other
 * path returns an empty string. Create hands a key path to RegCreateKeyEx and returns nothing
 * about the outcome.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace DalviVia.LicenseManager.License
{
    internal static class RegisterReader
    {
        #region Win32 API Declarations
        private const int ERROR_SUCCESS = 0;
        private const long SYNCHRONIZE = 0x00100000L;
        private const long STANDARD_RIGHTS_READ = 0x00020000L;
        private const int KEY_QUERY_VALUE = 0x00000001;
        private const int KEY_SET_VALUE = 0x0002;
        private const int KEY_CREATE_SUB_KEY = 0x0004;
        private const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
        private const int KEY_NOTIFY = 0x0010;
        private const int KEY_CREATE_LINK = 0x0020;
        private const int KEY_WOW64_32KEY = 0x200;
        private const int KEY_WOW64_64KEY = 0x100;
        /// <summary>
        /// Combines both view flags, giving 0x300, the same value as RegSAM.WOW64_Res.
        /// </summary>
        private const int KEY_WOW64_RES = ( KEY_WOW64_64KEY | KEY_WOW64_32KEY );
        /// <summary>
        /// Works out to (0x20000 | 0x1 | 0x8 | 0x10) &amp; ~0x100000 = 0x20019, the same value as
        /// RegSAM.Read.
        /// </summary>
        private const long KEY_READ = ( ( STANDARD_RIGHTS_READ |
                                      KEY_QUERY_VALUE |
                                      KEY_ENUMERATE_SUB_KEYS |
                                      KEY_NOTIFY ) & ( ~SYNCHRONIZE ) );


        /// <summary>
        /// These are the Win32 predefined handles for HKEY_LOCAL_MACHINE (0x80000002) and
        /// HKEY_CURRENT_USER (0x80000001); they are passed straight to RegOpenKeyEx as the root
        /// key.
        /// </summary>
        private static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        private static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);

        /// <summary>
        /// CharSet.Auto lets the marshaler pick the ANSI or Unicode entry point. A return of
        /// ERROR_SUCCESS (0) means hkResult holds an open key handle.
        /// </summary>
        [DllImportAttribute("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
        static extern int RegOpenKeyEx(
            UIntPtr hKey,
            string subKey,
            int ulOptions,
            int samDesired,
            out UIntPtr hkResult);

        /// <summary>
        /// Read and Execute share 0x20019, the same mask as KEY_READ above.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            QueryValue = 0x00000001,
            SetValue = 0x00000002,
            CreateSubKey = 0x00000004,
            EnumerateSubKeys = 0x00000008,
            Notify = 0x00000010,
            CreateLink = 0x00000020,
            WOW64_32Key = 0x00000200,
            WOW64_64Key = 0x00000100,
            WOW64_Res = 0x00000300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000F003F
        }


        /// <summary>
        /// lpcbData is an in/out byte count: it goes in as the buffer size and comes back as the
        /// size of the stored data. lpData receives the value's text, and lpType its registry type.
        /// </summary>
        [DllImportAttribute("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int RegQueryValueEx(
            UIntPtr hKey,
            string lpValueName,
            int lpReserved,
            out RegistryValueKind lpType,
            StringBuilder lpData,
            ref uint lpcbData);

        [Flags]
        public enum RegOption : uint
        {
            NonVolatile = 0x0000,    // Parameter is ignored. The keys are written to disk upon a close or when an explicit flush occurs.
            Volatile = 0x0001,    // The key is not written to disk.
            CreateLink = 0x0002,    // The key is a symbolic link. 
            BackupRestore = 0x0004,    // If this flag is set, the function ignores the samDesired parameter and attempts to open the key with the access required to backup or restore the key
            OpenLink = 0x0008     // Open symbolic link
        }
        public enum RegResult
        {
            CreatedNewKey = 0x00000001,
            OpenedExistingKey = 0x00000002
        }
        /// <summary>
        /// Binds to coredll.dll and not advapi32.dll, and gives no CharSet, so strings use the
        /// default marshaling.
        /// </summary>
        [DllImportAttribute("coredll.dll", EntryPoint = "RegCreateKeyEx")]
        public static extern int RegCreateKeyEx(
           UIntPtr hKey,
           string lpSubKey,
           uint dwReserved,
           string lpClass,
           uint dwOptions,
           int samDesired,
           IntPtr lpSecurityAttributes,
           out IntPtr phkResult,
           out RegistryDispositionValue lpdwDisposition
           );
        /// <summary>
        /// Carries the same two codes as RegResult, typed to match the out parameter of
        /// RegCreateKeyEx.
        /// </summary>
        public enum RegistryDispositionValue : uint
        {
            REG_CREATED_NEW_KEY = 0x00000001,
            REG_OPENED_EXISTING_KEY = 0x00000002
        }
        #endregion
        /// <summary>
        /// Returns the MachineGuid value under HKLM\SOFTWARE\Microsoft\Cryptography, or an empty
        /// string if the key cannot be opened or the value cannot be read in either registry view.
        /// </summary>
        public static string GetWindowsGuid()
        {
            UIntPtr subKey;
            // The first query overwrites cb with the stored data size, and the retry below reuses
            // that changed value.
            uint cb = 1024;
            RegistryValueKind lpType = RegistryValueKind.Unknown;
            bool result = false;
            StringBuilder text = new StringBuilder(1024);
            //get guid from 32 and 64 bit
            if (RegOpenKeyEx((UIntPtr)HKEY_LOCAL_MACHINE, "SOFTWARE\\Microsoft\\Cryptography",
                0, (int)KEY_READ , out subKey) == ERROR_SUCCESS)
            {
                if (RegQueryValueEx(subKey, "MachineGuid", 0, out lpType, text, ref cb) == ERROR_SUCCESS)
                {
                    result = true;
                }
                else
                {
                    //for 32-bit apps on 64-bit platform
                    if (RegOpenKeyEx((UIntPtr)HKEY_LOCAL_MACHINE, "SOFTWARE\\Microsoft\\Cryptography",
                        0, (int)(KEY_READ | KEY_WOW64_64KEY), out subKey) == ERROR_SUCCESS)
                    {
                        // The second try opens the key with KEY_WOW64_64KEY so that a 32-bit
                        // process reads the 64-bit registry view.
                        if (RegQueryValueEx(subKey, "MachineGuid", 0, out lpType, text, ref cb) == ERROR_SUCCESS)
                        {
                            result = true;
                        }
                    }

                }

            }
            if (result)
            {
                return text.ToString();
            }
            // Reached whenever no open-and-query pair succeeded.
            return string.Empty;
        }
        /// <summary>
        /// Uses the same open, query and 64-bit retry steps as GetWindowsGuid, but for a
        /// caller-chosen root handle, subkey path and value name.
        /// </summary>
        public static string Read(UIntPtr catalog,string path,string member)
        {
            UIntPtr subKey;
            uint cb = 1024;
            RegistryValueKind lpType = RegistryValueKind.Unknown;
            bool result =false ;
            StringBuilder text = new StringBuilder(1024);
            if (RegOpenKeyEx((UIntPtr)catalog, path,
                0, (int)KEY_READ, out subKey) == ERROR_SUCCESS)
            {
                if (RegQueryValueEx(subKey, member, 0, out lpType, text, ref cb) == ERROR_SUCCESS)
                {
                    result = true;
                }
                else
                {
                    //for 32-bit apps on 64-bit platform
                    if (RegOpenKeyEx((UIntPtr)catalog, path,
                        0, (int)(KEY_READ | KEY_WOW64_64KEY), out subKey) == ERROR_SUCCESS)
                    {
                        if (RegQueryValueEx(subKey, member, 0, out lpType, text, ref cb) == ERROR_SUCCESS)
                        {
                            result = true;
                        }
                    }

                }

            }
            if (result)
            {
                return text.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Requests creation or opening of path under catalog with options 0, access mask 0, no
        /// class and default security; the return code, handle and disposition are not examined.
        /// </summary>
        public static void Create(UIntPtr catalog, string path, string member)
        {
            RegistryDispositionValue result;
            IntPtr subKey=IntPtr.Zero;
            RegCreateKeyEx( catalog,  path,0,null,0,
                0,IntPtr.Zero,out subKey,out result);
        }

    }
   
}
