/*
 * Exposes the stored license text and the application sub-path as settings of one shared instance,
 * backed by the SettingsBase store. The overrides give the base class the assembly, folder and
 * file prefix to use and the way to import values from Properties Settings. License and AppPath
 * are read and written by key through the base indexer.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.IO;

using DalviVia.Configuration;
using DalviVia.LicenseManager.Properties;

namespace DalviVia.LicenseManager
{
    public class LicenseManagerSettings : SettingsBase
    {
        #region Fields

        private const string STR_Name = "LicenseManager";
        private static LicenseManagerSettings _settingsHolder;

        #endregion
        
        #region Properties
        public static LicenseManagerSettings Default
        {
            get
            {
                // The instance is created on first access and reused, so all callers share one set
                // of values and one Save.
                return _settingsHolder ?? (_settingsHolder = new LicenseManagerSettings());
            }
        }

        /// <summary>
        /// The attribute gives this value an empty default and puts it in the LicenseManager group.
        /// </summary>
        [SettingAutoRegistration(DefaultValue = "", Group = STR_Name)]
        public string License
        {
            get
            {
                return (string)base["License"];
            }
            set
            {
                base["License"] = value;
            }
        }

        [SettingAutoRegistration(DefaultValue = "", Group = STR_Name)]
        public string AppPath
        {
            get 
            {
                return (string)base["AppPath"];
            }
            set
            {
                base["AppPath"] = value;
            }
        }

        #endregion

        #region Methods

        protected override AssemblyName GetCurrentAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName();
        }

        protected override string GetDirectoryPath()
        {
            // Settings live in a fixed folder under common application data that does not depend
            // on the AppPath setting.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) , Path.Combine("Nautilus", Path.Combine("WizzForms", "Settings")));
        }

        protected override string GetFileNamePrefix()
        {
            return STR_Name;
        }

        protected override void ImportSettings()
        {
            // Copies values from the generated Properties Settings into this store; SettingsBase
            // decides when this runs.
            SettingsImporter.Import(this, Settings.Default);
        }
        #endregion Methods
    }
}
