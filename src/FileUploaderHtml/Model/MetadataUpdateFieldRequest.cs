/*
 * JSON request for updating the taxonomy fields of one item, identified by list id and item id,
 * carrying MetadataFieldValue entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;


namespace FileUploaderHtml.Model
{
    [DataContract]
    [KnownType(typeof(MetadataFieldValue))]
    public class MetadataUpdateFieldRequest
    {
        [DataMember(Name = "itemID")]
        public int ItemID { get; set; }

        [DataMember(Name = "listID")]
        public string ListID { get; set; }

        [DataMember(Name = "values")]
        public List<MetadataFieldValue> Values { get; set; }


        /// <summary>
        /// Unlike ItemFieldsValues.FromJson, failures are not caught here. Null or empty JSON
        /// throws through Validation, and deserialization errors propagate to the caller.
        /// </summary>
        internal static MetadataUpdateFieldRequest FromJson(string json)
        {
            Validation.ArgumentNotNullOrEmpty(json, "JSON");
            MetadataUpdateFieldRequest result = SerializeHelper.DeserializeFromJSON<MetadataUpdateFieldRequest>(json);
            return result;
        }
    }
}
