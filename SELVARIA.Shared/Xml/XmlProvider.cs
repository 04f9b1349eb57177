/*
 * Saves and loads objects as XML files with XmlSerializer. One shared lock serializes every call
 * in this process, whatever the type or file.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SELVARIA.Shared.Xml
{
	public static class XmlProvider
	{
		static readonly object Sync = new object();
		public static void Save<T>(T obj, string filename)
			where T : class, new()
		{
			lock (Sync)
			{
				using (var stream = File.Open(filename, FileMode.Create))
				{
					var xmlSerializator = new XmlSerializer(typeof(T));
					xmlSerializator.Serialize(stream, obj);
				}
			}
		}

		public static T Load<T>(string filename) where T : class, new()
		{
			lock (Sync)
			{
				// DTD processing is prohibited and no resolver is set, so the reader fetches no
				// external entities.
				using (var stream = File.OpenRead(filename))
				using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
				{
					var xmlSerializator = new XmlSerializer(typeof(T));
					return (T)xmlSerializator.Deserialize(reader);
				}
			}
		}
	}
}
