/*
 * Wraps one System.Xml serializer for T per instance and reads T back from a byte array, decoding
 * the bytes with the encoding given at construction.
 */
using System.IO;
using System.Text;

namespace Miverio.IA.Infrastructure.Core.Serializer
{
    /// <summary>
    /// XML (de)serialisation of T with a fixed text encoding.
    /// </summary>
    public class XmlSerializer<T>
    {
        private readonly Encoding _encoding;
        private readonly System.Xml.Serialization.XmlSerializer _serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

        public XmlSerializer(Encoding encoding)
        {
            _encoding = encoding;
        }

        public T DeserializeFromSteam(byte[] bytes)
        {
            // A byte-order mark in the bytes takes precedence over _encoding. Disposing the reader
            // also closes the MemoryStream it wraps.
            using (var reader = new StreamReader(new MemoryStream(bytes), _encoding))
            {
                return (T)_serializer.Deserialize(reader);
            }
        }
    }
}
