using System;

namespace DalviVia.Configuration
{
    /// <summary>
    /// Marks a settings property that SettingsBase registers by reflection under the property's name and type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingAutoRegistrationAttribute : Attribute
    {
        public object DefaultValue { get; set; }
        public string Group { get; set; }
    }
}
