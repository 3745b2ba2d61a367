/*
 * Serializes a list of JSObject entries into a JSON string. The known-type attributes let the data
 * contract serializer write the Field, MetadataValue and TermValue objects that may appear in it.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace FileUploaderHtml.DataObj
{
    [CollectionDataContract]
    [KnownType( typeof ( Field ) )]
    [KnownType(typeof(MetadataValue))]
    [KnownType(typeof(TermValue)) ]
    internal class JSList : List<JSObject>
    {
        public string ToJson()
        {
            var stream = new MemoryStream();
            var serializer = new DataContractJsonSerializer( GetType() );
            serializer.WriteObject( stream, this );
            // Rewinds so the reader starts at the beginning of the written JSON.
            stream.Position = 0;
            var streamReader = new StreamReader( stream );
            return streamReader.ReadToEnd();
        }
    }
}
