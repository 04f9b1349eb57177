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
    /// A collection of "add" elements keyed by name. Each "add" may name the element class to create in its
    /// elementTypeAttribute (an assembly-qualified type name); without it a T is created.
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

        public void Add(T element)
        {
            BaseAdd(element);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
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
