/*
 * Culture name and numeric UI culture, sent to the client as JSON by the Config handler.
 */
using System.Runtime.Serialization;

namespace FileUploaderHtml.Model
{
    [DataContract]
    public class RegionalSetting
    {
        [DataMember(Name = "cultureName")]
        public string CultureName { get; set; }

        [DataMember(Name = "UICulture")]
        public uint UICulture { get; set; }
    }
}
