// Stand-in for the configuration base classes of the Enterprise Library Common assembly (not available here):
// a named configuration element and a collection of them keyed by name, on System.Configuration.
using System.Configuration;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>A configuration element with a unique "name" and the "type" it configures.</summary>
    public class NameTypeConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("type", DefaultValue = "")]
        public string TypeName
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        internal void Deserialize(XmlReader reader)
        {
            DeserializeElement(reader, false);
        }
    }

    /// <summary>
    /// A collection of "add" elements keyed by name. Each "add" may name the element class to create in the
    /// attribute that ElementTypeAttribute gives (an assembly-qualified type name); without it a T is created.
    /// </summary>
    public abstract class NamedElementCollection<T> : ConfigurationElementCollection where T : NameTypeConfigurationElement, new()
    {
        protected virtual string ElementTypeAttribute
        {
            get { return null; }
        }

        public T Get(string name)
        {
            return (T)BaseGet(name);
        }

        private System.Collections.Generic.Queue<System.Type> _savedTypes;

        protected override ConfigurationElement CreateNewElement()
        {
            if (_savedTypes != null && _savedTypes.Count > 0)
                return (ConfigurationElement)System.Activator.CreateInstance(_savedTypes.Dequeue());
            return new T();
        }

        /// <summary>
        /// Saving copies each element into a new one made by CreateNewElement, in order: make each copy of its element's own class.
        /// </summary>
        protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
        {
            _savedTypes = new System.Collections.Generic.Queue<System.Type>();
            foreach (ConfigurationElement element in (ConfigurationElementCollection)sourceElement)
                _savedTypes.Enqueue(element.GetType());
            try
            {
                base.Unmerge(sourceElement, parentElement, saveMode);
            }
            finally
            {
                _savedTypes = null;
            }
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((T)element).Name;
        }

        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            string typeName = ElementTypeAttribute == null ? null : reader.GetAttribute(ElementTypeAttribute);
            if (elementName != AddElementName || string.IsNullOrEmpty(typeName))
                return base.OnDeserializeUnrecognizedElement(elementName, reader);
            var element = (T)System.Activator.CreateInstance(System.Type.GetType(typeName, true));
            element.Deserialize(reader);
            BaseAdd(element);
            return true;
        }
    }
}
