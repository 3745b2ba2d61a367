/*
 * Defines data contracts that are sent to page script as JSON: a field's type, name and value, and
 * a managed-metadata field value with its term store, group, set and terms. Each type inherits
 * ToJson, which serializes the object's runtime type.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace FileUploaderHtml.DataObj
{
    [DataContract]
    abstract class JSObject
    {
        /// <summary>
        /// Uses GetType rather than JSObject, so every member marked DataMember on the derived
        /// class appears in the output.
        /// </summary>
        public string ToJson()
        {
            MemoryStream ms = new MemoryStream();
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            // WriteObject leaves the stream at its end. Without rewinding, the reader would return
            // an empty string.
            ms.Position = 0;
            StreamReader reader = new StreamReader(ms);
            string jsData = reader.ReadToEnd();
            return jsData;
        }
    }

    [DataContract]
    class Field:JSObject
    {
        [DataMember]
        internal string Type { get; set; }
        [DataMember]
        internal string Name { get; set; }
        [DataMember]
        internal string Value { get; set; }
    }

    [DataContract]
    class MetadataValue : JSObject
    {
        public MetadataValue()
        {
            // Starts as an empty list, so a value with no terms serializes as [] rather than null
            // and callers can add terms directly.
            Terms = new List<TermValue>();
        }

        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string TermStoreName { get; set; }
        [DataMember]
        public string TermGroupName { get; set; }
        [DataMember]
        public string TermSetName { get; set; }
        [DataMember]
        public List<TermValue> Terms { get; set; }
    }

    [DataContract]
    class TermValue : JSObject
    {
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public string FullName { get; set; }
    }
}
