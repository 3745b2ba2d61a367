/*
 * Serializable description of a content type: its id plus the given fields converted to ItemField,
 * with the file-name field (FileLeafRef) left out.
 */
using System.Collections.Generic;
using FileUploaderHtml.Helpers;
using Microsoft.SharePoint;
using System.Runtime.Serialization;
using System.Linq;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class ContentTypeInfo
    {

        [DataMember(Name = "id")]
        public string ID { get; set; }


        [DataMember(Name = "requiredFields")]
        public List<ItemField> RequiredFields { get; set; }


        /// <summary>
        /// Throws through Validation when id is null or empty or fields is null. An empty field
        /// sequence gives an empty list.
        /// </summary>
        public ContentTypeInfo(string id, IEnumerable<SPField> fields)
        {
            Validation.ArgumentNotNullOrEmpty(id, "ContentTypeID");
            Validation.ArgumentNotNull(fields, "Fields");

            ID = id;
            RequiredFields = new List<ItemField>();
            RequiredFields.AddRange(fields.Where(f => f.Id != SPBuiltInFieldId.FileLeafRef).Select(f => new ItemField(f)));

        }
    }
}
