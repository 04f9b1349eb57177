/*
 * Makes sure two nested registry keys exist under the current user hive the first time the class
 * is used, and exposes their paths. The static constructor builds the paths and then creates any
 * key that is missing. A failure on one key is skipped so the other is still tried.
 */
using System;

using Microsoft.Win32;

namespace DalviVia.LicenseManager
{
    internal static class RegistryEntry
    {
        public static readonly string CompanyPath;
        public static readonly string ProductPath;

        static RegistryEntry()
        {
            CompanyPath     = @"Software\WizzForms";
            ProductPath     = CompanyPath + @"\WizzForms";

            // The company key is listed before the product key, and CreateSubKey would create a
            // missing parent anyway.
            CheckKeys(new string[] { CompanyPath, ProductPath });

        }

        static void CheckKeys(string[] keyEntries)
        {
            foreach (string name in keyEntries)
            {
                RegistryKey rootKey = null;
                try
                {
                    rootKey = Registry.CurrentUser.OpenSubKey(name);
                    // OpenSubKey opens read-only just to test whether the key exists; CreateSubKey
                    // runs only when it returns null.
                    if (rootKey == null)
                        rootKey = Registry.CurrentUser.CreateSubKey(name);

                }
                catch (Exception)
                {
                    continue;
                }
                finally
                {
                    // Each key handle is closed in finally, including after continue.
                    if (rootKey != null)
                        rootKey.Close();
                }
            }
        }
    }
}
