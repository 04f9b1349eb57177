/*
 * Base for the page-reader tests. xUnit builds a new instance for each test, so every test gets
 * its own scope and image folder. The constructor first records the current value of each listed
 * setting with Keep, and only then writes the known start values with Set. It also resets the
 * ScanProcessor failure flag and the shared images keeper. Dispose replays the recorded values,
 * saves each settings object, resets the keeper again and deletes the folder. A setting that a
 * test changes but that is not in these lists is not restored and carries over to later tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DalviVia;
using DalviVia.PageReader;
using ImageProcessing;
using AppSettings = DalviVia.Configuration.WizzForms.AssemblySettings;
using PageSettings = DalviVia.PageReader.AssemblySettings;

namespace WizzForms.Tests.PageReader
{
    /// <summary>
    /// Base of the page-reader tests: keeps the settings they change, sets a known start (images go to
    /// a fresh folder, holder ANN LEE, default template, no dialogs) and restores the settings after.
    /// </summary>
    public abstract class ScanSettingsScope : IDisposable
    {
        /// <summary>
        /// NamePageReader is kept here but not given a start value. ReaderGlass and the
        /// not-connected test change it, and this list restores it.
        /// </summary>
        static readonly string[] PageNames =
        {
            "ScanMode", "OcrEnable", "EnableSaveImagesFirst", "NotPromptForMRZPassportImageScan", "ImageDialogType",
            "EnableAutoSaveUnrecognizedImages", "EnableSaveFileAsUnrecognized", "AutoCaptureSingleImageForPassports",
            "NormalImage", "IrImage", "UvImage", "AutoSaveImg", "ShowSaveImageDialog", "NamePageReader"
        };
        static readonly string[] AppNames =
        {
            "PathSaveImage", "TypeSaveFormat", "EnableFrontSave", "EnableBackSave", "EnableSaveFace", "PathSaveFace",
            "FirstName", "LastName", "Number", "IsRunProfileOnUnrecognizedScan", "SelectScanner"
        };

        /// <summary>
        /// Filled in the order Keep is called: each settings object's values are followed by its
        /// Save.
        /// </summary>
        readonly List<Action> restore = new List<Action>();
        /// <summary>
        /// A new GUID for each instance, so files from different tests never mix.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "pagereader-" + Guid.NewGuid().ToString("N"));
        protected static PageSettings Page => PageSettings.Default;
        protected static AppSettings App => AppSettings.Default;

        /// <summary>
        /// Keep runs before Set so the values restored are the ones from before this test.
        /// </summary>
        protected ScanSettingsScope()
        {
            Keep(Page, PageNames);
            Keep(App, AppNames);
            Keep(ImageProcessedSettings.Default, "TemplateFileName");

            Set(Page, "ScanMode", 1, "OcrEnable", false, "EnableSaveImagesFirst", false, "NotPromptForMRZPassportImageScan", false,
                "ImageDialogType", 0, "EnableAutoSaveUnrecognizedImages", false, "EnableSaveFileAsUnrecognized", false,
                "AutoCaptureSingleImageForPassports", false, "NormalImage", true, "IrImage", true, "UvImage", true,
                "AutoSaveImg", true, "ShowSaveImageDialog", false);
            Set(App, "PathSaveImage", Folder, "TypeSaveFormat", ".jpg", "EnableFrontSave", true, "EnableBackSave", true,
                "EnableSaveFace", false, "PathSaveFace", "", "FirstName", "ANN", "LastName", "LEE", "Number", "D123",
                "IsRunProfileOnUnrecognizedScan", false);
            Set(ImageProcessedSettings.Default, "TemplateFileName", "");
            // A static flag that would otherwise carry one test's parser failure into the next.
            ScanProcessor.ParserFailed = false;
            ScanImagesKeeper.Instance.Refresh();
        }

        /// <summary>
        /// Each closure holds its own name and value, because a foreach variable is fresh in each
        /// iteration. The Save added last writes the restored values back.
        /// </summary>
        void Keep(SettingsBase settings, params string[] names)
        {
            foreach (string name in names)
            {
                object value = settings[name];
                restore.Add(() => settings[name] = value);
            }
            restore.Add(() => settings.Save(true));
        }

        /// <summary>
        /// The pairs alternate name and value. An odd count fails on the missing value, and a name
        /// that is not a string fails the cast.
        /// </summary>
        protected static void Set(SettingsBase settings, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                settings[(string)pairs[i]] = pairs[i + 1];
        }

        /// <summary>
        /// A real JPEG of the given size, as a reader hands it over.
        /// </summary>
        protected static byte[] Jpeg(int width = 90, int height = 60)
        {
            // The fill gives a real, non-blank image; the default size is 90 by 60.
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.SteelBlue);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The saved files below the image folder, as "sub/name" with the time stamp replaced by "T".
        /// </summary>
        public string[] Saved()
        {
            // A scan that saved nothing returns an empty list, even when the folder was never
            // created.
            if (!Directory.Exists(Folder))
                return new string[0];
            // Paths become relative to Folder with forward slashes. Any run of eight digits,
            // underscore, six digits, underscore, three digits becomes "T". The ordinal sort puts
            // upper case before lower case, so "ANN_..." comes before "faces/...".
            return Directory.GetFiles(Folder, "*", SearchOption.AllDirectories)
                .Select(f => System.Text.RegularExpressions.Regex.Replace(f.Substring(Folder.Length + 1).Replace('\\', '/'), @"\d{8}_\d{6}_\d{3}", "T"))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Virtual so ReaderGlass can delete its own folder after this. Settings are restored
        /// before the keeper is reset.
        /// </summary>
        public virtual void Dispose()
        {
            restore.ForEach(action => action());
            ScanImagesKeeper.Instance.Refresh();
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }
}
