/*
 * Converts objects to and from XML strings with XmlSerializer, reading and producing UTF-8 text.
 */
namespace Prirador.Licensing.Helpers
{
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public static class CustomXmlSerializer
    {
        /// <summary>
        /// The XML must have the root element XmlSerializer expects for T, or Deserialize throws.
        /// </summary>
        public static T DeserializeXmlToObject<T>(string xml)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(reader);
                }
            }
        }

        public static string SerializeObjectToXmlString<T>(T obj)
        {
            var resultXml = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms))
                {
                    // Uses the runtime type of obj rather than T, so a derived object is written
                    // with its own members. A null obj throws here.
                    var xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(writer, obj);
                    resultXml = Encoding.UTF8.GetString(ms.ToArray());
                }
            }

            return resultXml;
        }
    }
}
