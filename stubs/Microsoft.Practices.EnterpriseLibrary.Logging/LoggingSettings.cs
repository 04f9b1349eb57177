// Stand-in for the logging configuration section of the Enterprise Library Logging assembly (not available here):
// the "loggingConfiguration" section and its trace listener entries, read and written through System.Configuration.
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class LoggingSettings : ConfigurationSection
    {
        [ConfigurationProperty("name", DefaultValue = "")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("tracingEnabled", DefaultValue = true)]
        public bool TracingEnabled
        {
            get { return (bool)this["tracingEnabled"]; }
            set { this["tracingEnabled"] = value; }
        }

        [ConfigurationProperty("defaultCategory", DefaultValue = "")]
        public string DefaultCategory
        {
            get { return (string)this["defaultCategory"]; }
            set { this["defaultCategory"] = value; }
        }

        [ConfigurationProperty("listeners")]
        public TraceListenerDataCollection TraceListeners
        {
            get { return (TraceListenerDataCollection)this["listeners"]; }
        }
    }

    /// <summary>The "listeners" element; each "add" names its data class in listenerDataType.</summary>
    public class TraceListenerDataCollection : NamedElementCollection<TraceListenerData>
    {
        protected override string ElementTypeAttribute
        {
            get { return "listenerDataType"; }
        }
    }

    public class TraceListenerData : NameTypeConfigurationElement
    {
        [ConfigurationProperty("listenerDataType", DefaultValue = "")]
        public string ListenerDataType
        {
            get { return (string)this["listenerDataType"]; }
            set { this["listenerDataType"] = value; }
        }
    }

    /// <summary>A listener writing to a rolling flat file; FileName may be relative.</summary>
    public class RollingFlatFileTraceListenerData : TraceListenerData
    {
        [ConfigurationProperty("fileName", DefaultValue = "rolling.log")]
        public string FileName
        {
            get { return (string)this["fileName"]; }
            set { this["fileName"] = value; }
        }

        [ConfigurationProperty("rollSizeKB", DefaultValue = 0)]
        public int RollSizeKB
        {
            get { return (int)this["rollSizeKB"]; }
            set { this["rollSizeKB"] = value; }
        }
    }
}
