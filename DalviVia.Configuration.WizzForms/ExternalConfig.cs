using System;
using System.IO;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.Configuration.WizzForms
{
    /// <summary>
    /// Static facade over AssemblySettings.Default. Every setter rewrites the whole settings file
    /// through Save(true), even when the value did not change.
    /// </summary>
    public static class ExternalConfig
    {
        public static string SelectScanner
        {
            get
            {
                return AssemblySettings.Default.SelectScanner;
            }
            set
            {
                AssemblySettings.Default.SelectScanner = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static bool EnableCreditCardParse
        {
            get
            {
                return AssemblySettings.Default.EnableCreditCardParse;
            }
            set
            {
                AssemblySettings.Default.EnableCreditCardParse = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static string LastName
        {
            get
            {
                return AssemblySettings.Default.LastName;
            }
            set
            {
                AssemblySettings.Default.LastName = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static string MiddleName
        {
            get
            {
                return AssemblySettings.Default.MiddleName;
            }
            set
            {
                AssemblySettings.Default.MiddleName = value;
                AssemblySettings.Default.Save(true);
            }
    }

        public static string FirstName
        {
            get
            {
                return AssemblySettings.Default.FirstName;
            }
            set
            {
                AssemblySettings.Default.FirstName = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static string Number
        {
            get
            {
                return AssemblySettings.Default.Number;
            }
            set
            {
                AssemblySettings.Default.Number = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static bool EnableBabble
        {
            get
            {
                return AssemblySettings.Default.EnableBabble;
            }
            set
            {
                AssemblySettings.Default.EnableBabble = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// путь к папке сохранения изображений для фронтальной, обратной стороны документа
        /// </summary>
        public static string PathSaveImage
        {
            get 
            {
                try
                {
                    // An empty path means no folder, and any other path is created on first read.
                    // If creation throws, the path is reset to empty in memory only. The file
                    // keeps the old path until some setter saves again.
                    if (AssemblySettings.Default.PathSaveImage != String.Empty && 
                        !Directory.Exists(AssemblySettings.Default.PathSaveImage))
                    {
                        Directory.CreateDirectory(AssemblySettings.Default.PathSaveImage);
                    }
                    return AssemblySettings.Default.PathSaveImage;
                }
                catch (Exception)
                {
                    AssemblySettings.Default.PathSaveImage = String.Empty;
                    return AssemblySettings.Default.PathSaveImage;
                }
            }
            set
            {
                // Unlike the getter, this lets a folder-creation error reach the caller, and in
                // that case the value is not stored.
                if (value != String.Empty && 
                    !Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                AssemblySettings.Default.PathSaveImage = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// путь к папке сохранения изображений лица
        /// </summary>
        public static string PathSaveFace
        {
            get 
            {
                try
                {
                    // Whitespace-only text counts as unset here. PathSaveImage, by contrast, only
                    // skips the exact empty string.
                    if (!String.IsNullOrWhiteSpace(AssemblySettings.Default.PathSaveFace))
                    {
                        if (!Directory.Exists(AssemblySettings.Default.PathSaveFace))
                        {
                            Directory.CreateDirectory(AssemblySettings.Default.PathSaveFace);
                        }
                    }
                }
                catch
                {
                    // When the folder cannot be created, a modal message is shown and the stored
                    // path is still returned. Every read repeats the message while the path stays
                    // invalid.
                    System.Windows.Forms.MessageBox.Show(String.Format("Invalid path for saving face images: {0}{1} ", 
                        Environment.NewLine, AssemblySettings.Default.PathSaveFace), 
                        "Invalid path",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Hand);
                }

                return AssemblySettings.Default.PathSaveFace;
            }
            set
            {
                // Folder-creation errors are swallowed, so the value is stored and saved even when
                // the folder could not be made.
                try
                {
                    if (!String.IsNullOrWhiteSpace(value))
                    {
                        if (!Directory.Exists(value))
                        {
                            Directory.CreateDirectory(value);
                        }
                    }
                }
                catch
                {
                }
                AssemblySettings.Default.PathSaveFace = value;
                AssemblySettings.Default.Save(true);
            }
        }
        /// <summary>
        /// Enable/Disable saving face image
        /// </summary>
        public static bool EnableSaveFace
        {
            get
            {
                return AssemblySettings.Default.EnableSaveFace;
            }
            set
            {
                AssemblySettings.Default.EnableSaveFace = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// получить формат файла
        /// </summary>
        private static string GetValidFileFormat(string format) 
        {
            // Only these five extensions pass, written exactly so: lower case with a leading dot.
            // Anything else, such as ".JPG", "jpg" or null, becomes ".jpg".
            if (format == null || format == String.Empty || 
                (format != ".jpg" && format != ".pjpg" && format != ".png" && format != ".bmp" && format != ".tiff"))
            {
                return ".jpg";
            }
            return format;
        }

        /// <summary>
        /// формат сохраняемого файла 
        /// </summary>
        public static string TypeSaveFormat
        {
            get
            {
                // The value is checked on read as well, so an invalid format already in the file
                // is never returned.
                return GetValidFileFormat(AssemblySettings.Default.TypeSaveFormat); 
            }
            set
            {
                AssemblySettings.Default.TypeSaveFormat = GetValidFileFormat(value);
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// разрешить/запретить сохранение лицевой стороны документа
        /// </summary>
        public static bool EnableFrontSave
        {
            get
            {
                return AssemblySettings.Default.EnableFrontSave;
            }
            set
            {
                AssemblySettings.Default.EnableFrontSave = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// разрешить/запретить сохранение обратной стороны документа
        /// </summary>
        public static bool EnableBackSave
        {
            get
            {
                return AssemblySettings.Default.EnableBackSave;
            }
            set
            {
                AssemblySettings.Default.EnableBackSave = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// Active Window
        /// </summary>
        public static IntPtr ActiveWindHWND
        {
            // The handle is stored as the decimal text from IntPtr.ToString and parsed back as a
            // 64-bit number. For example, 132456 round-trips as "132456".
            get { return (IntPtr)Convert.ToInt64(AssemblySettings.Default.ActiveWindHWND); }
            set
            {
                AssemblySettings.Default.ActiveWindHWND = value.ToString();
                AssemblySettings.Default.Save(true);  
            }
        }

        /// <summary>
        /// сохранять нераспознанные карты
        /// </summary>
        public static bool SaveUnrecognizedCard
        {
            // The public name differs from the stored setting name, SaveUnrecognized.
            // AutoLoadWizzForms and RunOnStartup differ the same way.
            get { return AssemblySettings.Default.SaveUnrecognized; }
            set
            {
                AssemblySettings.Default.SaveUnrecognized = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        /// авто загрузка WizzForms
        /// </summary>
        public static bool AutoLoadWizzForms
        {
            get { return AssemblySettings.Default.RunOnStartup; }
            set
            {
                AssemblySettings.Default.RunOnStartup = value;
                AssemblySettings.Default.Save(true);
             }
        }

        /// <summary>
        /// проверять внешний ввод
        /// </summary>
        public static bool CheckRemoteInput
        {
            get { return AssemblySettings.Default.CheckRemoteInput; }
            set
            {
                AssemblySettings.Default.CheckRemoteInput = value;
                AssemblySettings.Default.Save(true);
            }
        }

        /// <summary>
        ///  включить MMM ридер
        /// </summary>
        public static bool EnableMmmReader
        {
            get { return AssemblySettings.Default.EnableMmmReader; }
            set
            {
                AssemblySettings.Default.EnableMmmReader = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static bool EnableCreditCardInterface
        {
            get { return AssemblySettings.Default.EnableCreditCardInterface; }
            set
            {
                AssemblySettings.Default.EnableCreditCardInterface = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static bool EnableCustomCsvFile
        {
            get { return AssemblySettings.Default.EnableCustomCsvFile; }
            set
            {
                AssemblySettings.Default.EnableCustomCsvFile = value;
                AssemblySettings.Default.Save(true);
            }
        }

        public static bool VisibleOcrMode
        {
            get { return AssemblySettings.Default.VisibleOcrMode; }
            set
            {
                AssemblySettings.Default.VisibleOcrMode = value;
                AssemblySettings.Default.Save(true);
            }
        }
    }
}
