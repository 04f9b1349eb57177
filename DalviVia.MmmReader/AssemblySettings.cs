/*
 * Holds the MMM reader's saved options as one lazily created instance. Each typed property reads
 * or writes a value in the base class's indexer under a string key. RegisterSettings declares
 * every such key with its type, the shared section name and a default. The overrides give the base
 * class the executing assembly's name, a folder under the machine-wide common application data
 * directory and a file name prefix, and ImportSettings copies values from
 * Properties.Settings.Default. A key used in a property must match its registration exactly,
 * including its type, or the getter's cast fails.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;

using DalviVia.Configuration;

namespace DalviVia.MmmReader
{
    public sealed class AssemblySettings : SettingsBase
    {
        #region Fields

        /// <summary>
        /// Section name passed to every AddSetting call, so all keys of this class are grouped
        /// under one section.
        /// </summary>
        private const string STR_MmmReader = "MmmReader";

        /// <summary>
        /// Backing field for Default; it stays null until the first access creates the instance.
        /// </summary>
        private static AssemblySettings _settingsHolder;

        #endregion Fields

        #region Properties

        public static AssemblySettings Default
        {
            get
            {
                // The first call creates and stores the instance, and every later call returns
                // that same object.
                return _settingsHolder ?? (_settingsHolder = new AssemblySettings());
            }
        }

        public int SaveImage
        {
            get
            {
                // The cast unboxes the stored object, so it works only if the value is a boxed
                // int, the type registered for this key; any other type throws
                // InvalidCastException.
                return (int)this["SaveImage"];
            }
            set { this["SaveImage"] = value; }
        }

        public string nameChooseScaner
        {
            get
            {
                // A cast to string does not throw on null, unlike the value-type casts in the
                // other getters; the registered default is an empty string.
                return (string)this["nameChooseScaner"];
            }
            set { this["nameChooseScaner"] = value; }
        }

        public bool waitAddImage
        {
            get
            {
                return (bool)this["waitAddImage"];
            }
            set { this["waitAddImage"] = value; }
        }

        public bool AutoSaveImg
        {
            get
            {
                return (bool)this["AutoSaveImg"];
            }
            set { this["AutoSaveImg"] = value; }
        }

        public bool FrontNormalCR5400
        {
            get
            {
                return (bool)this["FrontNormalCR5400"];
            }
            set { this["FrontNormalCR5400"] = value; }
        }

        public bool FrontIrCR5400
        {
            get
            {
                return (bool)this["FrontIrCR5400"];
            }
            set { this["FrontIrCR5400"] = value; }
        }

        public bool FrontUVCR5400
        {
            get
            {
                return (bool)this["FrontUVCR5400"];
            }
            set { this["FrontUVCR5400"] = value; }
        }

        public bool RememberChooseSaveImafe
        {
            get
            {
                // The key keeps the exact spelling of the property name, and both must stay
                // identical to the registration in RegisterSettings.
                return (bool)this["RememberChooseSaveImafe"];
            }
            set { this["RememberChooseSaveImafe"] = value; }
        }

        public int NamePageReader
        {
            get
            {
                return (int)this["NamePageReader"];
            }
            set { this["NamePageReader"] = value; }
        }

        public bool NormalQS1000
        {
            get
            {
                return (bool)this["NormalQS1000"];
            }
            set { this["NormalQS1000"] = value; }
        }

        public bool IrQS1000
        {
            get
            {
                return (bool)this["IrQS1000"];
            }
            set { this["IrQS1000"] = value; }
        }

        public bool UvAT9000
        {
            get
            {
                return (bool)this["UvAT9000"];
            }
            set { this["UvAT9000"] = value; }
        }

        public bool IrAT9000
        {
            get
            {
                return (bool)this["IrAT9000"];
            }
            set { this["IrAT9000"] = value; }
        }

        public bool NormalAT9000
        {
            get
            {
                return (bool)this["NormalAT9000"];
            }
            set { this["NormalAT9000"] = value; }
        }

        public bool ShowSaveImageDialog
        {
            get
            {
                return (bool)this["ShowSaveImageDialog"];
            }
            set { this["ShowSaveImageDialog"] = value; }
        }



        public bool NotPromptForMRZPassportImageScan
        {
            get
            {
                return (bool)this["NotPromptForMRZPassportImageScan"];
            }
            set { this["NotPromptForMRZPassportImageScan"] = value; }
        }

        public int ImageDialogType
        {
            get
            {
                return (int)this["ImageDialogType"];
            }
            set { this["ImageDialogType"] = value; }
        }

        public bool AutoCaptureSingleImageForPassports
        {
            get
            {
                return (bool)this["AutoCaptureSingleImageForPassports"];
            }
            set { this["AutoCaptureSingleImageForPassports"] = value; }
        }

        #endregion Properties

        #region Constructors

        #endregion Constructors

        #region Methods

        #region Implemented Methods

        protected override AssemblyName GetCurrentAssemblyName()
        {
            // Returns the name of the assembly that contains this class, because this code runs
            // from it.
            return Assembly.GetExecutingAssembly().GetName();
        }

        protected override string GetDirectoryPath()
        {
            // Combines the all-users application data folder with a fixed relative subfolder, so
            // the path is the same for every Windows user on the machine.
            return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"Nautilus\WizzForms\Settings");
        }

        protected override string GetFileNamePrefix()
        {
            return "DalviVia.MmmReader";
        }

        protected override void ImportSettings()
        {
            SettingsImporter.Import(this, Properties.Settings.Default);
        }

        protected override void RegisterSettings()
        {
            // Every property above needs a line here with the same key and a type that matches its
            // getter's cast. Defaults: the scanner name is empty, SaveImage is 1, NamePageReader
            // is -1, ImageDialogType is 0, the light and camera flags start true, and the wait,
            // remember and prompt-related flags start false.
            AddSetting("nameChooseScaner", typeof(string), STR_MmmReader, string.Empty);
            AddSetting("SaveImage", typeof(int), STR_MmmReader, 1);
            AddSetting("waitAddImage", typeof(bool), STR_MmmReader, false);
            AddSetting("AutoSaveImg", typeof(bool), STR_MmmReader, true);
            AddSetting("FrontNormalCR5400", typeof(bool), STR_MmmReader, true);
            AddSetting("FrontIrCR5400", typeof(bool), STR_MmmReader, true);
            AddSetting("FrontUVCR5400", typeof(bool), STR_MmmReader, true);
            AddSetting("RememberChooseSaveImafe", typeof(bool), STR_MmmReader, false);
            AddSetting("NamePageReader", typeof(int), STR_MmmReader, -1);
            AddSetting("NormalQS1000", typeof(bool), STR_MmmReader, true);
            AddSetting("IrQS1000", typeof(bool), STR_MmmReader, true);
            AddSetting("UvAT9000", typeof(bool), STR_MmmReader, true);
            AddSetting("IrAT9000", typeof(bool), STR_MmmReader, true);
            AddSetting("NormalAT9000", typeof(bool), STR_MmmReader, true);
            AddSetting("ShowSaveImageDialog", typeof(bool), STR_MmmReader, true);
            AddSetting("NotPromptForMRZPassportImageScan", typeof(bool), STR_MmmReader, false);
            AddSetting("ImageDialogType", typeof(int), STR_MmmReader, 0);
            AddSetting("AutoCaptureSingleImageForPassports", typeof(bool), STR_MmmReader, false);
        }

        #endregion Implemented Methods

        #endregion Methods
    }
}
