/*
 * Taxonomy field value for transfer. It adds the term store, term group and term set names to
 * ItemField's description. The selected terms are held as one semicolon-separated string of full
 * names, as filled by ItemFieldsValues.AddMetadataFieldValue.
 */
using System.Runtime.Serialization;

namespace FileUploaderHtml.Model
{
    [DataContract]
    [KnownType(typeof(TermFieldValue))]
    public class MetadataFieldValue : ItemField
    {

        public MetadataFieldValue() { }

        [DataMember(Name = "termStoreName")]
        public string TermStoreName { get; set; }

        [DataMember(Name = "termGroupName")]
        public string TermGroupName { get; set; }

        [DataMember(Name = "termSetName")]
        public string TermSetName { get; set; }

        [DataMember(Name = "terms")]
        public string Terms { get; set; }

    }
}
