/*
 * A serializable RhinoLicensingException subtype that adds nothing but its type for catch blocks.
 * The public constructors pass along a message or inner exception, and the protected one restores
 * serialized data through the base.
 */
using System;
using System.Runtime.Serialization;

namespace Rhino.Licensing
{
    [Serializable]
    public class LicenseNotFoundException : RhinoLicensingException
    {
        public LicenseNotFoundException()
        {
        }

        public LicenseNotFoundException(string message)
            : base(message)
        {
        }

        public LicenseNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected LicenseNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
