using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;

namespace FileUploaderHtml.Helpers
{
    /// <summary>
    /// This class provides methods for Serialize and Deserialize required classes
    /// </summary>
    internal static class SerializeHelper
    {
        private static JavaScriptSerializer _js = null;

        /// <summary>
        /// Deserializer presets 
        /// </summary>
        private static JavaScriptSerializer JS
        {
            get
            {
                // Built lazily without a lock; a race only creates a second, equal instance.
                if (_js == null)
                    _js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                return _js;
            }
        }

        /// <summary>
        /// Serializes object to JSON string
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="o">Object for serialization</param>
        /// <param name="settings">Settings for serialization</param>
        /// <returns>JSON string with serialized data</returns>
        public static string Serialize<T>(T o, DataContractJsonSerializerSettings settings = null)
        {
            // A settings object is used only when the caller gives one.
            DataContractJsonSerializer ser =
                settings == null ?
                new DataContractJsonSerializer(typeof(T)) :
                new DataContractJsonSerializer(typeof(T), settings);

            string result = string.Empty;
            using (var ms = new MemoryStream())
            {
                ser.WriteObject(ms, o);
                // Rewind after writing, otherwise the reader would start at the end and return an
                // empty string.
                ms.Position = 0;
                using (StreamReader sr = new StreamReader(ms))
                {
                    result = sr.ReadToEnd();
                }
            }
            return result;
        }

        /// <summary>
        /// T sets the contract type used to write o, so o must be a T or a type known to T's
        /// contract.
        /// </summary>
        internal static string SerializeToJSON<T>(T o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("object for serialization is null");
            }

            var jsonSerializer = new DataContractJsonSerializer(typeof(T));
            string result = string.Empty;

            using (MemoryStream ms = new MemoryStream())
            {
                jsonSerializer.WriteObject(ms, o);
                ms.Position = 0;
                using (StreamReader sr = new StreamReader(ms))
                {
                    result = sr.ReadToEnd();
                }
            }
            return result;
        }

        /// <summary>
        /// Deserializes JSON string to object
        /// </summary>
        /// <typeparam name="T">Type of object to deserialize</typeparam>
        /// <param name="json">JSON string with serialized data</param>
        /// <returns>Object of T type</returns>
        internal static T DeserializeFromJSON<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                // Null or empty input throws; the exception is given the JSON itself as its
                // parameter name.
                throw new ArgumentNullException(json);
            }
            T instance;
            var js = new DataContractJsonSerializer(typeof(T));
            // Encoded as UTF-16; the reader detects the encoding from the bytes.
            using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                instance = (T)js.ReadObject(ms);
            }
            return instance;
        }

        /// <summary>
        /// Serializes object to JSON string using System.Script.Serialize engine.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize</typeparam>
        /// <param name="o">Object to serialize</param>
        /// <returns>JSON string with serialized data</returns>
        public static string JSSerialize<T>(T o)
        {
            // Uses the shared JavaScriptSerializer, not data contracts, so DataMember names are
            // not applied.
            return JS.Serialize(o);
        }

        /// <summary>
        /// Deserializes JSON string to object using System.Script.Serialize engine.
        /// </summary>
        /// <typeparam name="T">Type of object to deserialize</typeparam>
        /// <param name="json">JSON string with serialized data</param>
        /// <returns>Object of T type</returns>
        public static T JSDeserialize<T>(string json)
        {
            return JS.Deserialize<T>(json);
        }
    }
}
