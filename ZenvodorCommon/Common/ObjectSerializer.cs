/*
 * Turns an object of type T into XML bytes and back, with one serializer per T built once and
 * reused by every call.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Zenvodor.Common.Common
{
    /// <summary>
    /// XML form of an object (UTF-8, no byte order mark), as stored in the save files.
    /// </summary>
    public static class ObjectSerializer<T>
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

        public static byte[] XmlSerialize(T obj)
        {
            using (var ms = new MemoryStream())
            {
                // The writer is closed before ToArray so that its buffered text reaches the
                // stream.
                using (var writer = new StreamWriter(ms, new UTF8Encoding(false)))
                {
                    serializer.Serialize(writer, obj);
                }
                return ms.ToArray();
            }
        }

        public static T XmlDeserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return (T)serializer.Deserialize(ms);
            }
        }

        /// <summary>
        /// Decodes the same bytes that XmlSerialize produces, so the string has no byte order mark
        /// in front.
        /// </summary>
        public static string XmlSerializeAsString(T obj)
        {
            return Encoding.UTF8.GetString(XmlSerialize(obj));
        }
    }
}
