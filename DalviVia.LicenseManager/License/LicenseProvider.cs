/*
 * Reads and writes the license string as a text file in a vendor folder under common application
 * data, below a sub-path kept in LicenseManagerSettings. When the file is missing but user
 * settings hold a license, Load first copies it into the file. File errors are swallowed: Load
 * returns empty and Save does nothing. SetAppPath changes the folder that later Load and Save
 * calls use.
 */
using System;
using System.IO;
using System.Reflection;

using DalviVia.LicenseManager.Properties;

namespace DalviVia.LicenseManager.License
{
    public static class LicenseProvider
    {
        public static void SetAppPath(string appPath)
        {
            LicenseManagerSettings.Default.AppPath = appPath;
            // Saving at once means later GetLicenseFilename calls, in this run or a later one, see
            // the new path.
            LicenseManagerSettings.Default.Save(true);
        }

        public static string Load()
        {
            try
            {
                var licenseFilename = GetLicenseFilename();
                if (!File.Exists(licenseFilename))
                {
                    var license = LoadFromUserSettings();
                    if (!String.IsNullOrEmpty(license))
                    {
                        // Moves a license stored in settings into the file. If Save fails, the
                        // read below throws and Load returns empty.
                        Save(license);
                    }
                }
                return File.ReadAllText(licenseFilename);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        
        public static void Save(string license)
        {
            try
            {
                var licenseFilename = GetLicenseFilename();
                if (File.Exists(licenseFilename))
                {
                    // The old file is deleted first, so saving a null or empty license leaves no
                    // file at all.
                    File.Delete(licenseFilename);
                }
                if (!string.IsNullOrEmpty(license))
                {
                    File.WriteAllText(licenseFilename, license);
                }
            }
            catch (Exception)
            {
            }
        }

        private static string GetLicenseFilename()
        {
            var productPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Resources.Vendor);
            // With an empty AppPath, the file sits directly in the vendor folder.
            var dirPath = Path.Combine(productPath, LicenseManagerSettings.Default.AppPath);
            var uriAssemblyCodeBase = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            Uri.UnescapeDataString(uriAssemblyCodeBase.Path);
            // The file name is constant, so every install under the same path shares one license
            // file.
            var appName = "WizzForms.exe";
            var filename = appName + ".lic";
            return Path.Combine(dirPath, filename);
        }

        private static string LoadFromUserSettings()
        {
            return LicenseManagerSettings.Default.License;
        }

        private static void SaveToUserSettings(string license)
        {
            LicenseManagerSettings.Default.License = license;
            LicenseManagerSettings.Default.Save(true);
        }
    }
}
