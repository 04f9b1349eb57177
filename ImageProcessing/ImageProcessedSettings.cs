/*
 * Holds the image-processing settings as one instance that is created on the first read of Default
 * and reused after that. It registers a single string setting, TemplateFileName, under the
 * "ImageProcessing" group with an empty default. SettingsBase does the storing, and this class
 * supplies the assembly name, the settings folder and the file prefix.
 */
using System;
using System.IO;
using System.Reflection;
using DalviVia;

namespace ImageProcessing
{
    /// <summary>
    /// Settings of the image processing: the stored file-name template (empty means the default
    /// First Name_Last Name_TimeStamp).
    /// </summary>
    public sealed class ImageProcessedSettings : SettingsBase
    {
        private static ImageProcessedSettings _settingsHolder;

        public static ImageProcessedSettings Default
        {
            get { return _settingsHolder ?? (_settingsHolder = new ImageProcessedSettings()); }
        }

        protected override AssemblyName GetCurrentAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName();
        }

        protected override string GetDirectoryPath()
        {
            // The folder is under CommonApplicationData, which all users of the machine share,
            // rather than under a per-user folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nautilus\\WizzForms\\Settings");
        }

        protected override string GetFileNamePrefix()
        {
            return "ImageProcessing";
        }

        protected override void ImportSettings()
        {
        }

        protected override void RegisterSettings()
        {
            AddSetting(nameof(TemplateFileName), typeof(string), "ImageProcessing", string.Empty);
        }

        public string TemplateFileName
        {
            get => (string)this[nameof(TemplateFileName)];
            set => this[nameof(TemplateFileName)] = value;
        }
    }
}
