using System.Runtime.Serialization;

namespace FileUploaderHtml.Api
{
    /// <summary>
    /// The Error class
    /// </summary>
    [DataContract]
    public class Fault
    {
        /// <summary>
        /// Gets or sets error message
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets error stack trace
        /// </summary>
        [DataMember(Name = "stack")]
        public string Stack { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Fault"/> class.
        /// </summary>
        public Fault()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Fault"/> class.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public Fault(System.Exception ex)
        {
            // Message is the short text for the client, and Stack keeps the full exception text;
            // ex must not be null.
            Message = ex.Message;
            Stack = ex.ToString();
        }

        internal string ToJson()
        {
            // Data contract serialization gives the JSON keys "message" and "stack".
            return Helpers.SerializeHelper.SerializeToJSON<Fault>(this);
        }
    }
}
