/*
 * Serializable description of a SharePoint field: its id, internal name, type string and display
 * title, copied from an SPField by the main constructor.
 */
using System.Runtime.Serialization;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class ItemField
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "fieldInternalName")]
        public string FieldInternalName { get; set; }


        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "fieldDisplayName")]
        public string FieldDisplayName { get; set; }


        public ItemField(SPField f)
        {
            Validation.ArgumentNotNull(f, "Field");

            FieldInternalName = f.InternalName;
            Type = f.TypeAsString;
            FieldDisplayName = f.Title;
            ID = f.Id.ToString();

        }
        /// <summary>
        /// Parameterless constructor. MetadataFieldValue's parameterless constructor chains to it,
        /// and ItemFieldsValues builds those values with object initializers.
        /// </summary>
        public ItemField() { }
    }
}
