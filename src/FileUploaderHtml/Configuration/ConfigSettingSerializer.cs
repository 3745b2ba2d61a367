using System;
using System.IO;

namespace FileUploaderHtml.Configuration
{
    /// <summary>
    /// Turns a config object into XML and back with the cached XmlSerializer for its type.
    /// </summary>
    internal class ConfigSettingSerializer
    {
        internal string Serialize(Type type, object value)
        {
            using (var writer = new StringWriter())
            {
                XmlSerializerCache.GetSerializer(type).Serialize(writer, value);
                return writer.ToString();
            }
        }

        internal object Deserialize(Type type, string value)
        {
            using (var reader = new StringReader(value))
            {
                return XmlSerializerCache.GetSerializer(type).Deserialize(reader);
            }
        }
    }
}
