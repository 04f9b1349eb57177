/*
 * Provides one shared settings object for the page reader, built on SettingsBase. The overrides
 * supply its assembly name, a storage folder under the common application data folder, a file name
 * prefix, an import from Properties.Settings.Default, and the list of registered settings, each
 * with its type, section and default. Every typed property reads and writes through the base
 * indexer by key and casts the boxed result. Each property's key and cast must therefore match a
 * registration in RegisterSettings.
 */
#nullable disable
using System;
using System.Configuration;
using System.Reflection;
using DalviVia.Configuration;

namespace DalviVia.PageReader
{
  public sealed class AssemblySettings : SettingsBase
  {
    private const string STR_PageReader = "PageReader";
    private static AssemblySettings _settingsHolder;

    public static AssemblySettings Default
    {
      get
      {
        // The first access creates the instance and stores it, and every later access returns that
        // same object.
        return AssemblySettings._settingsHolder ?? (AssemblySettings._settingsHolder = new AssemblySettings());
      }
    }

    protected override AssemblyName GetCurrentAssemblyName()
    {
      return Assembly.GetExecutingAssembly().GetName();
    }

    protected override string GetDirectoryPath()
    {
      // Combines the machine-wide common application data folder with a fixed relative subfolder,
      // so all users of the machine share one location.
      return global::System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nautilus\\WizzForms\\Settings");
    }

    protected override string GetFileNamePrefix()
    {
      return "DalviVia.PageReader";
    }

    protected override void ImportSettings()
    {
      // Copies values from the generated Properties.Settings.Default into this object through
      // SettingsImporter.
      SettingsImporter.Import(this, Properties.Settings.Default);
    }

    protected override void RegisterSettings()
    {
      // Each call registers a key, a value type, the PageReader section and a default. The
      // matching property unboxes with an exact cast, so the type, the default literal and the
      // cast must agree: registering ScanMode as bool while its getter casts to int would throw
      // InvalidCastException on read.
      this.AddSetting("ScanMode", typeof (int), STR_PageReader, 1);
      this.AddSetting("NamePageReader", typeof (string), STR_PageReader, string.Empty);
      this.AddSetting("TypeOfReader", typeof (int), STR_PageReader, 0);
      this.AddSetting("waitAddImage", typeof (bool), STR_PageReader, false);
      this.AddSetting("AutoSaveImg", typeof (bool), STR_PageReader, true);
      this.AddSetting("IrImage", typeof (bool), STR_PageReader, true);
      this.AddSetting("UvImage", typeof (bool), STR_PageReader, true);
      this.AddSetting("NormalImage", typeof (bool), STR_PageReader, true);
      this.AddSetting("RememberChooseSaveImafe", typeof (bool), STR_PageReader, false);
      this.AddSetting("ShowSaveImageDialog", typeof (bool), STR_PageReader, true);
      // From here on the keys come from nameof, so renaming one of these properties also renames
      // its stored key; the earlier keys are fixed strings and keep their names.
      this.AddSetting(nameof (ImageDialogType), typeof (int), STR_PageReader, 0);
      this.AddSetting(nameof (AutoCaptureSingleImageForPassports), typeof (bool), STR_PageReader, false);
      this.AddSetting(nameof (NotPromptForMRZPassportImageScan), typeof (bool), STR_PageReader, false);
      this.AddSetting(nameof (OcrEnable), typeof (bool), STR_PageReader, false);
      this.AddSetting(nameof (IsNewSettings), typeof (bool), STR_PageReader, false);
      this.AddSetting(nameof (EnableSaveFileAsUnrecognized), typeof (bool), STR_PageReader, false);
      this.AddSetting(nameof (EnableSaveImagesFirst), typeof (bool), STR_PageReader, false);
      this.AddSetting(nameof (EnableAutoSaveUnrecognizedImages), typeof (bool), STR_PageReader, false);
    }

    public bool IsDefaultValues()
    {
      // Exposes the base class's IsDefault result through a public method.
      return this.IsDefault();
    }

    public bool NormalImage
    {
      // Uses a literal key rather than nameof, so it must stay identical to the string registered
      // in RegisterSettings.
      get => (bool) this["NormalImage"];
      set => this["NormalImage"] = value;
    }

    public bool IrImage
    {
      get => (bool) this["IrImage"];
      set => this["IrImage"] = value;
    }

    public bool UvImage
    {
      get => (bool) this["UvImage"];
      set => this["UvImage"] = value;
    }

    public int ScanMode
    {
      get => (int) this[nameof (ScanMode)];
      set => this[nameof (ScanMode)] = value;
    }

    public bool waitAddImage
    {
      get => (bool) this[nameof (waitAddImage)];
      set => this[nameof (waitAddImage)] = value;
    }

    public bool AutoSaveImg
    {
      get => (bool) this[nameof (AutoSaveImg)];
      set => this[nameof (AutoSaveImg)] = value;
    }

    public bool RememberChooseSaveImafe
    {
      get => (bool) this[nameof (RememberChooseSaveImafe)];
      set => this[nameof (RememberChooseSaveImafe)] = value;
    }

    public string NamePageReader
    {
      // Unlike the bool and int casts, a string cast accepts null; the registered default is an
      // empty string.
      get => (string) this[nameof (NamePageReader)];
      set => this[nameof (NamePageReader)] = value;
    }

    public int TypeOfReader
    {
      get => (int) this[nameof (TypeOfReader)];
      set => this[nameof (TypeOfReader)] = value;
    }

    public bool ShowSaveImageDialog
    {
      get => (bool) this[nameof (ShowSaveImageDialog)];
      set => this[nameof (ShowSaveImageDialog)] = value;
    }

    public bool NotPromptForMRZPassportImageScan
    {
      get => (bool) this[nameof (NotPromptForMRZPassportImageScan)];
      set => this[nameof (NotPromptForMRZPassportImageScan)] = value;
    }

    public bool OcrEnable
    {
      get => (bool) this[nameof (OcrEnable)];
      set => this[nameof (OcrEnable)] = value;
    }

    public bool AutoCaptureSingleImageForPassports
    {
      get => (bool) this[nameof (AutoCaptureSingleImageForPassports)];
      set => this[nameof (AutoCaptureSingleImageForPassports)] = value;
    }

    public int ImageDialogType
    {
      get => (int) this[nameof (ImageDialogType)];
      set => this[nameof (ImageDialogType)] = value;
    }

    public bool IsNewSettings
    {
      get => (bool) this[nameof (IsNewSettings)];
      set => this[nameof (IsNewSettings)] = value;
    }

    public bool EnableSaveFileAsUnrecognized
    {
      get => (bool) this[nameof (EnableSaveFileAsUnrecognized)];
      set => this[nameof (EnableSaveFileAsUnrecognized)] = value;
    }

    public bool EnableSaveImagesFirst
    {
      get => (bool) this[nameof (EnableSaveImagesFirst)];
      set => this[nameof (EnableSaveImagesFirst)] = value;
    }

    public bool EnableAutoSaveUnrecognizedImages
    {
      get => (bool) this[nameof (EnableAutoSaveUnrecognizedImages)];
      set => this[nameof (EnableAutoSaveUnrecognizedImages)] = value;
    }
  }
}
