using System;
using System.IO;
using System.Reflection;
using DalviVia.Configuration.WizzForms.Properties;


namespace DalviVia.Configuration.WizzForms
{
    /// <summary>
    /// Represent a uniq object of assembly config.
    /// </summary>
    public class AssemblySettings : SettingsBase
    {
        //----------------------------------------------------------------------
        private const string STR_Name = "Configuration";
        private static AssemblySettings _settingsHolder;
        
        public static AssemblySettings Default
        {
            get { return _settingsHolder ?? (_settingsHolder = new AssemblySettings()); }
        }

        // получить имя сборки и путь к папке настроек
        protected override System.Reflection.AssemblyName GetCurrentAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName();
        }

        protected override string GetDirectoryPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Nautilus\WizzForms\Settings");
        }

        protected override string GetFileNamePrefix()
        {
            return STR_Name;
        }

        protected override void ImportSettings()
        {
            SettingsImporter.Import(this, DalviVia.Configuration.WizzForms.Properties.Settings.Default);
        }

        //-------------------------------даные для работы -----------------------

        /// <summary>
        /// Зарегистрируй кол-во настроек, затем используй согласно типу.
        /// </summary>
        protected override void RegisterSettings()
        {
            AddSetting("PathSaveFace", typeof(string), STR_Name, String.Empty);
            AddSetting("PathSaveImage", typeof(string), STR_Name, String.Empty);
            AddSetting("TypeSaveFormat", typeof(string), STR_Name, ".jpg");
            AddSetting("LastName", typeof(string), STR_Name, string.Empty);
            AddSetting("EnableSaveFace", typeof(bool), STR_Name, false);
            AddSetting("EnableFrontSave", typeof(bool), STR_Name, true);
            AddSetting("EnableBackSave", typeof(bool), STR_Name, true);
            AddSetting("ActiveWindHWND", typeof(string), STR_Name, "0");
            AddSetting("EnableBabble", typeof(bool), STR_Name, false);
            AddSetting("EnableCreditCardParse", typeof(bool), STR_Name, true);
            AddSetting("SelectScanner", typeof(string), STR_Name, String.Empty);
            AddSetting("SaveUnrecognized", typeof(bool), STR_Name, true);
            AddSetting("RunOnStartup", typeof(bool), STR_Name, false);
            AddSetting("CheckRemoteInput", typeof(bool), STR_Name, false);
            AddSetting("EnableMmmReader", typeof(bool), STR_Name, true);
            AddSetting("Number", typeof(string), STR_Name, string.Empty);
            AddSetting("FirstName", typeof(string), STR_Name, string.Empty);
            AddSetting("MiddleName", typeof(string), STR_Name, string.Empty);
            AddSetting("NameStation", typeof(string), STR_Name, string.Empty);
            AddSetting("CSVLogFolderPath", typeof(string), STR_Name, String.Empty);
            AddSetting("SaveToCSV", typeof(bool), STR_Name, false);
            AddSetting("IsFirstRun", typeof(bool), STR_Name, true);
            AddSetting("EnableCreditCardInterface", typeof(bool), STR_Name, false);
            AddSetting("EnableOcrMode", typeof(bool), STR_Name, false);
            AddSetting("VisibleOcrMode", typeof(bool), STR_Name, false);
            AddSetting("IsCreateSingleFileForEachScan", typeof(bool), STR_Name, false);
            AddSetting("EnableCustomCsvFile", typeof(bool), STR_Name, false);
            AddSetting("IsRunProfileOnUnrecognizedScan", typeof(bool), STR_Name, false);

        }

        public string PathSaveFace
        {
            get { return (string)this["PathSaveFace"]; }
            set { this["PathSaveFace"] = value; }
        }

        public string PathSaveImage
        {
            get { return (string)this["PathSaveImage"]; }
            set { this["PathSaveImage"] = value; }
        }

        public string TypeSaveFormat
        {
            get { return (string)this["TypeSaveFormat"]; }
            set { this["TypeSaveFormat"] = value; }
        }

        //last name
        public string LastName
        {
            get { return (string)this["LastName"]; }
            set { this["LastName"] = value; }
        }

        public bool EnableSaveFace
        {
            get { return (bool)this["EnableSaveFace"]; }
            set { this["EnableSaveFace"] = value; }
        }

        public bool EnableFrontSave
        {
            get { return (bool)this["EnableFrontSave"]; }
            set { this["EnableFrontSave"] = value; }
        }

        public bool EnableBackSave
        {
            get { return (bool)this["EnableBackSave"]; }
            set { this["EnableBackSave"] = value; }
        }

        public string ActiveWindHWND
        {
            get { return (string)this["ActiveWindHWND"]; }
            set { this["ActiveWindHWND"] = value; }
        }
        public bool EnableBabble
        {
            get { return (bool)this["EnableBabble"]; }
            set { this["EnableBabble"] = value; }
        }

        public bool EnableCreditCardParse
        {
            get { return (bool)this["EnableCreditCardParse"]; }
            set { this["EnableCreditCardParse"] = value; }
        }

        public string SelectScanner
        {
            get { return (string)this["SelectScanner"]; }
            set { this["SelectScanner"] = value; }
        }

        public bool SaveUnrecognized
        {
            get { return (bool)this["SaveUnrecognized"]; }
            set { this["SaveUnrecognized"] = value; }
        }

        public bool RunOnStartup
        {
            get { return (bool)this["RunOnStartup"]; }
            set { this["RunOnStartup"] = value; }
        }

        public bool CheckRemoteInput
        {
            get { return (bool)this["CheckRemoteInput"]; }
            set { this["CheckRemoteInput"] = value; }
        }

        public bool EnableMmmReader
        {
            get { return (bool)this["EnableMmmReader"]; }
            set { this["EnableMmmReader"] = value; }
        }
        public string Number
        {
            get { return (string)this["Number"]; }
            set { this["Number"] = value; }
        }

        public string FirstName
        {
            get { return (string)this["FirstName"]; }
            set { this["FirstName"] = value; }
        }

        public string MiddleName
        {
            get { return (string)this["MiddleName"]; }
            set { this["MiddleName"] = value; }
        }

        public string NameStation
        {
            get { return (string)this["NameStation"]; }
            set { this["NameStation"] = value; }
        }

        public string CSVLogFolderPath
        {
            get { return (string)this["CSVLogFolderPath"]; }
            set { this["CSVLogFolderPath"] = value; }
        }

        public bool SaveToCSV
        {
            get { return (bool)this["SaveToCSV"]; }
            set { this["SaveToCSV"] = value; }
        }

        public bool EnableCustomCsvFile
        {
            get { return (bool)this["EnableCustomCsvFile"]; }
            set { this["EnableCustomCsvFile"] = value; }
        }

        public bool IsCreateSingleFileForEachScan
        {
            get { return (bool)this["IsCreateSingleFileForEachScan"]; }
            set { this["IsCreateSingleFileForEachScan"] = value; }
        }

        public bool IsFirstRun
        {
            get { return (bool)this["IsFirstRun"]; }
            set { this["IsFirstRun"] = value; }
        }

        public bool EnableCreditCardInterface
        {
            get { return (bool)this["EnableCreditCardInterface"]; }
            set { this["EnableCreditCardInterface"] = value; }
        }

        public bool EnableOcrMode
        {
            get { return (bool)this["EnableOcrMode"]; }
            set { this["EnableOcrMode"] = value; }
        }

        public bool VisibleOcrMode
        {
            get { return (bool)this["VisibleOcrMode"]; }
            set { this["VisibleOcrMode"] = value; }
        }

        public bool IsRunProfileOnUnrecognizedScan
        {
            get { return (bool)this["IsRunProfileOnUnrecognizedScan"]; }
            set { this["IsRunProfileOnUnrecognizedScan"] = value; }
        }
    }
}
