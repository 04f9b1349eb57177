namespace DalviVia.PageReader.Properties
{
    /// <summary>
    /// The legacy application settings that AssemblySettings imports on its first load; this version
    /// keeps none of its own.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }
    }
}
