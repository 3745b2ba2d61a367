/*
 * Serializable wrapper around a key-to-text dictionary, written as "values".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class ResourcesText
    {
        [DataMember(Name = "values")]
        public Dictionary<string, string> Values { get; set; }
    }
}
