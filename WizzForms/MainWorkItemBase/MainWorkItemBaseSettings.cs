using System;
using System.IO;
using System.Reflection;
using DalviVia;
using DalviVia.Configuration;

namespace SELVARIA.MainWorkItemBase
{
    /// <summary>
    /// The program's own settings (menu options and the serial readers' ports and line settings),
    /// kept beside the other settings files.
    /// </summary>
    public class MainWorkItemBaseSettings : SettingsBase
    {
        private const string STR_Name = "MainWorkItemBase";
        private static MainWorkItemBaseSettings _settingsHolder;

        public static MainWorkItemBaseSettings Default
        {
            get { return _settingsHolder ?? (_settingsHolder = new MainWorkItemBaseSettings()); }
        }

        /// <summary>Seconds a result stays shown; 0 keeps it.</summary>
        [SettingAutoRegistration(DefaultValue = 0, Group = STR_Name)]
        public int DelayReady { get { return (int)base["DelayReady"]; } set { base["DelayReady"] = value; } }

        [SettingAutoRegistration(DefaultValue = false, Group = STR_Name)]
        public bool RawLog { get { return (bool)base["RawLog"]; } set { base["RawLog"] = value; } }

        /// <summary>Folder, under the data folder, that receives each scan's raw text while RawLog is on.</summary>
        [SettingAutoRegistration(DefaultValue = "RawFiles", Group = STR_Name)]
        public string RawFiles { get { return (string)base["RawFiles"]; } set { base["RawFiles"] = value; } }

        [SettingAutoRegistration(DefaultValue = true, Group = STR_Name)]
        public bool Sounds { get { return (bool)base["Sounds"]; } set { base["Sounds"] = value; } }

        [SettingAutoRegistration(DefaultValue = false, Group = STR_Name)]
        public bool VerifyAge { get { return (bool)base["VerifyAge"]; } set { base["VerifyAge"] = value; } }

        [SettingAutoRegistration(DefaultValue = false, Group = STR_Name)]
        public bool WriteToLog { get { return (bool)base["WriteToLog"]; } set { base["WriteToLog"] = value; } }

        [SettingAutoRegistration(DefaultValue = true, Group = STR_Name)]
        public bool ShowSplashScreen { get { return (bool)base["ShowSplashScreen"]; } set { base["ShowSplashScreen"] = value; } }

        [SettingAutoRegistration(DefaultValue = false, Group = STR_Name)]
        public bool Comments { get { return (bool)base["Comments"]; } set { base["Comments"] = value; } }

        /// <summary>Port of the 2D barcode scanner; empty when none.</summary>
        [SettingAutoRegistration(DefaultValue = "", Group = STR_Name)]
        public string BarcodeDevice { get { return (string)base["BarcodeDevice"]; } set { base["BarcodeDevice"] = value; } }

        /// <summary>Port of the magnetic stripe reader; empty when none.</summary>
        [SettingAutoRegistration(DefaultValue = "", Group = STR_Name)]
        public string ReadingDevice { get { return (string)base["ReadingDevice"]; } set { base["ReadingDevice"] = value; } }

        /// <summary>Line settings of the barcode scanner as SerialPortSettings.ToString() gives them; empty for the defaults.</summary>
        [SettingAutoRegistration(DefaultValue = "", Group = STR_Name)]
        public string BarcodeDeviceSettings { get { return (string)base["BarcodeDeviceSettings"]; } set { base["BarcodeDeviceSettings"] = value; } }

        [SettingAutoRegistration(DefaultValue = "", Group = STR_Name)]
        public string ReadingDeviceSettings { get { return (string)base["ReadingDeviceSettings"]; } set { base["ReadingDeviceSettings"] = value; } }

        protected override AssemblyName GetCurrentAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName();
        }

        protected override string GetDirectoryPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("Nautilus", Path.Combine("WizzForms", "Settings")));
        }

        protected override string GetFileNamePrefix()
        {
            return STR_Name;
        }

        protected override void ImportSettings()
        {
        }
    }
}
