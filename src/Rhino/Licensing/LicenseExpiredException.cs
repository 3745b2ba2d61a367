/*
 * Adds no state or behavior to RhinoLicensingException: its four constructors forward nothing, a
 * message, a message with an inner exception, or serialization data to the base, so callers can
 * catch this type separately.
 */
using System;
using System.Runtime.Serialization;

namespace Rhino.Licensing
{
    public class LicenseExpiredException : RhinoLicensingException
    {
        public LicenseExpiredException()
        {
        }

        public LicenseExpiredException(string message)
            : base(message)
        {
        }

        public LicenseExpiredException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public LicenseExpiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
