/*
 * Serializable pair of a taxonomy term's label and full name, written as "label" and "fullName".
 */
using System.Runtime.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using FileUploaderHtml.Helpers;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class TermFieldValue
    {
        [DataMember(Name = "label")]
        public string Label { get; set; }

        [DataMember(Name = "fullName")]
        public string FullName { get; set; }

    }
}
