/*
 * Keeps a named, typed set of settings in memory and persists them as XML. The constructor
 * registers the settings, by default from marked properties, and then loads the file; when no file
 * exists it runs ImportSettings and a forced save instead. Every read and write of the dictionary
 * and of the change flag goes through _sync. The indexer marks the store changed only when a value
 * really differs, which is what lets Save(false) skip writing. Values become invariant-culture
 * text through each type's TypeConverter and are read back the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using DalviVia.Configuration;

namespace DalviVia
{
    /// <summary>
    /// Base of the per-assembly settings stores. Each store registers its settings (name, type, group,
    /// default), keeps the values in the file GetFileNamePrefix() + ".settings.xml" under GetDirectoryPath(),
    /// and on its first load (no file yet) imports the legacy Properties.Settings through ImportSettings.
    /// </summary>
    public abstract class SettingsBase
    {
        /// <summary>
        /// One registered entry. Value starts as DefaultValue, and IsDefault compares the two with
        /// object.Equals, so a boxed 5 and another boxed 5 count as equal.
        /// </summary>
        private sealed class Setting
        {
            public Type Type;
            public string Group;
            public object DefaultValue;
            public object Value;
        }

        /// <summary>
        /// Keyed by setting name. A second AddSetting with the same name replaces the whole entry,
        /// its current value included.
        /// </summary>
        private readonly Dictionary<string, Setting> _settings = new Dictionary<string, Setting>();
        private readonly object _sync = new object();
        /// <summary>
        /// Set by the indexer on a real change, and cleared by Save and at the end of Load.
        /// </summary>
        private bool _changed;

        /// <summary>
        /// Registration has to come before Load, since Load fills only names already in the
        /// dictionary. Both run inside the base constructor, before any derived constructor body.
        /// </summary>
        protected SettingsBase()
        {
            RegisterSettings();
            Load();
        }

        protected abstract AssemblyName GetCurrentAssemblyName();
        protected abstract string GetDirectoryPath();
        protected abstract string GetFileNamePrefix();
        protected abstract void ImportSettings();

        /// <summary>
        /// By default registers every property marked [SettingAutoRegistration] under its own name and type.
        /// </summary>
        protected virtual void RegisterSettings()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attribute = (SettingAutoRegistrationAttribute)Attribute.GetCustomAttribute(property, typeof(SettingAutoRegistrationAttribute));
                if (attribute != null)
                    AddSetting(property.Name, property.PropertyType, attribute.Group, attribute.DefaultValue);
            }
        }

        protected void AddSetting(string name, Type type, string group, object defaultValue)
        {
            lock (_sync)
                _settings[name] = new Setting { Type = type, Group = group, DefaultValue = defaultValue, Value = defaultValue };
        }

        public object this[string name]
        {
            get
            {
                lock (_sync)
                    return GetSetting(name).Value;
            }
            set
            {
                lock (_sync)
                {
                    Setting setting = GetSetting(name);
                    // Equals keeps a repeated write of the same value from marking the store
                    // changed. No check against the registered type is made here.
                    if (!Equals(setting.Value, value))
                    {
                        setting.Value = value;
                        _changed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers such as SettingsImporter can loop over the names and write
        /// through the indexer without holding the lock.
        /// </summary>
        internal IEnumerable<string> SettingNames
        {
            get
            {
                lock (_sync)
                    return new List<string>(_settings.Keys);
            }
        }

        internal Type GetSettingType(string name)
        {
            lock (_sync)
                return GetSetting(name).Type;
        }

        /// <summary>
        /// True when every value still equals its registered default.
        /// </summary>
        public bool IsDefault()
        {
            lock (_sync)
            {
                foreach (Setting setting in _settings.Values)
                    if (!Equals(setting.Value, setting.DefaultValue))
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Writes the values to the settings file; with force false only when a value changed since the last load or save.
        /// </summary>
        public void Save(bool force)
        {
            lock (_sync)
            {
                if (!force && !_changed)
                    return;
                // The file holds a settings element carrying the assembly's full name, with one
                // setting element per entry that has name and group attributes and the value as
                // text. Load reads back only the name and the text.
                var root = new XElement("settings", new XAttribute("assembly", GetCurrentAssemblyName().FullName));
                foreach (KeyValuePair<string, Setting> pair in _settings)
                    root.Add(new XElement("setting", new XAttribute("name", pair.Key), new XAttribute("group", pair.Value.Group ?? string.Empty),
                        ToText(pair.Value.Type, pair.Value.Value)));
                Directory.CreateDirectory(GetDirectoryPath());
                string path = GetFilePath();
                // Writing to a side file and then replacing or moving it keeps the old file whole
                // if writing the new one fails.
                string temp = path + ".tmp";
                new XDocument(root).Save(temp);
                if (File.Exists(path))
                    File.Replace(temp, path, null);
                else
                    File.Move(temp, path);
                _changed = false;
            }
        }

        private string GetFilePath()
        {
            return Path.Combine(GetDirectoryPath(), GetFileNamePrefix() + ".settings.xml");
        }

        private void Load()
        {
            string path = GetFilePath();
            if (!File.Exists(path))
            {
                ImportSettings();
                // The save is forced so the first load creates the file, holding the imported
                // values or the defaults. The next start then reads that file instead of importing
                // again.
                Save(true);
                return;
            }
            XDocument document = XDocument.Load(path);
            lock (_sync)
            {
                foreach (XElement element in document.Root.Elements("setting"))
                {
                    Setting setting;
                    // Elements whose names are no longer registered are skipped, and registered
                    // names missing from the file keep their defaults.
                    if (_settings.TryGetValue((string)element.Attribute("name"), out setting))
                    {
                        try
                        {
                            setting.Value = FromText(setting.Type, element.Value);
                        }
                        catch (Exception)
                        {
                            // An unreadable value keeps its default.
                        }
                    }
                }
                // Loaded values are not a change, so Save(false) writes nothing until the indexer
                // sets a differing value.
                _changed = false;
            }
        }

        private Setting GetSetting(string name)
        {
            Setting setting;
            // An unregistered name throws ArgumentException, both from the indexer and from
            // GetSettingType.
            if (!_settings.TryGetValue(name, out setting))
                throw new ArgumentException("Setting is not registered: " + name, "name");
            return setting;
        }

        private static string ToText(Type type, object value)
        {
            // Null is written as empty text, so a null string setting reads back as an empty
            // string. For other types, a failed conversion of that text is caught in Load and the
            // default is kept.
            if (value == null)
                return string.Empty;
            return TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);
        }

        private static object FromText(Type type, string text)
        {
            // Strings bypass the converter, so their text is kept exactly as written.
            if (type == typeof(string))
                return text;
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }
}
