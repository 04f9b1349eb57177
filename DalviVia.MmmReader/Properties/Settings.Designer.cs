namespace DalviVia.MmmReader.Properties
{
    /// <summary>
    /// Legacy settings of the reader, the source AssemblySettings imports from by name.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }
    }
}
