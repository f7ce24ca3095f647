/*
 * Deserializes an XML file with a serializer the caller supplies, turning the serializer's
 * InvalidOperationException into SerializationException so callers catch one type.
 */
namespace De.Lantavo.Common
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    public static class LantavoXmlManager
    {
        /// <summary>
        /// Reads the entity from the file. A malformed file throws <see cref="SerializationException"/>.
        /// </summary>
        public static T XmlToEntity<T>(string path, XmlSerializer serializer)
        {
            // A missing or unreadable file throws from File.OpenRead before the try and is not
            // converted; the stream is closed on every path.
            using (var stream = File.OpenRead(path))
            {
                try
                {
                    return (T)serializer.Deserialize(stream);
                }
                catch (InvalidOperationException ex)
                {
                    throw new SerializationException(ex.Message, ex);
                }
            }
        }
    }
}
