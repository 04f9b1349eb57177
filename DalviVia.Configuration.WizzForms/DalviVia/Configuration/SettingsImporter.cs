using System;
using System.Configuration;

namespace DalviVia.Configuration
{
    /// <summary>
    /// Copies the values of a legacy ApplicationSettingsBase into a SettingsBase, for each setting whose name matches.
    /// </summary>
    public static class SettingsImporter
    {
        public static void Import(SettingsBase target, ApplicationSettingsBase source)
        {
            foreach (string name in target.SettingNames)
            {
                if (source.Properties[name] == null)
                    continue;
                object value = source[name];
                Type type = target.GetSettingType(name);
                if (value != null && !type.IsInstanceOfType(value))
                    value = Convert.ChangeType(value, type);
                target[name] = value;
            }
        }
    }
}
