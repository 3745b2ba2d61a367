/*
 * Returns an XmlSerializer for a type, using the shared factory and a directly built serializer as
 * fallback.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace FileUploaderHtml.Configuration
{
    static class XmlSerializerCache
    {
        private static XmlSerializerFactory serializerFactory = new XmlSerializerFactory();

        internal static XmlSerializer GetSerializer(Type type)
        {
            // A plain serializer is built only if the factory returns null.
            return serializerFactory.CreateSerializer(type) ?? new XmlSerializer(type);
        }
    }
}
