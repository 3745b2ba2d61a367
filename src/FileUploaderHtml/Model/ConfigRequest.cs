/*
 * Data contract for a configuration request, serialized with camel-case JSON names for the web
 * URL, source URL, web part id and page URL.
 */
using System.Runtime.Serialization;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class ConfigRequest
    {
        #region Public Properties

        [DataMember(Name = "webUrl")]
        public string WebUrl { get; set; }

        [DataMember(Name = "sourceUrl")]
        public string SourceUrl { get; set; }

        [DataMember(Name = "webPartID")]
        public string WebPartID { get; set; }

        [DataMember(Name = "pageURL")]
        public string PageURL { get; set; }


        #endregion

    }
}
