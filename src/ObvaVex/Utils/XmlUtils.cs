/*
 * Converts objects to and from XML with XmlSerializer. It writes to an XElement, a file or a
 * string, and reads from an XElement, a file or a byte array. Each method takes its serializer
 * from a per-type cache and serializes by the static type T, not the instance's runtime type.
 * Output carries no xsi or xsd namespace declarations because of the empty namespace set.
 */
namespace ObvaVex.Utils
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    public static class XmlUtils
    {
        /// <summary>
        /// GetOrCreateSerializer locks on this dictionary, so concurrent callers store at most one
        /// serializer per type.
        /// </summary>
        private readonly static Dictionary<Type, XmlSerializer> serializerCache = new Dictionary<Type, XmlSerializer>();
        private static readonly XmlSerializerNamespaces EmptyNamespaces = new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, string.Empty) });

        public static XElement ToXml<T>(T instance)
        {
            XElement xdoc;

            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    GetOrCreateSerializer(typeof(T)).Serialize(writer, instance, EmptyNamespaces);
                    stream.Position = 0;
                    xdoc = XElement.Load(stream);
                }
            }

            return xdoc;
        }

        public static void ToXml<T>(T instance, string fileName, bool indent = true, bool newLineOnAttributes = false, bool omitXmlDeclaration = false)
        {
            // Overwrites an existing file, and Encoding.UTF8 makes the writer emit a byte order
            // mark first.
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
                {
                    Indent = indent,
                    NewLineOnAttributes = newLineOnAttributes,
                    OmitXmlDeclaration = omitXmlDeclaration,
                    Encoding = Encoding.UTF8
                };

                // CloseOutput is false by default, so disposing the XmlWriter leaves the
                // StreamWriter open for the Flush below.
                using (XmlWriter xmlWriter = XmlWriter.Create(writer, xmlWriterSettings))
                {
                    GetOrCreateSerializer(typeof(T)).Serialize(xmlWriter, instance, EmptyNamespaces);
                }

                writer.Flush();
            }
        }

        public static string ToXml<T>(T instance, bool indent, bool newLineOnAttributes = false, bool omitXmlDeclaration = false)
        {
            var retVal = string.Empty;

            using (var stream = new MemoryStream())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
                {
                    Indent = indent,
                    NewLineOnAttributes = newLineOnAttributes,
                    OmitXmlDeclaration = omitXmlDeclaration,
                    Encoding = Encoding.UTF8
                };

                // Disposing the XmlWriter pushes its buffered output into the stream. Because
                // CloseOutput is false, the stream stays open to be rewound and read.
                using (XmlWriter xmlWriter = XmlWriter.Create(stream, xmlWriterSettings))
                {
                    GetOrCreateSerializer(typeof(T)).Serialize(xmlWriter, instance, EmptyNamespaces);
                }

                stream.Flush();

                stream.Position = 0;
                // The reader detects and strips the byte order mark that the UTF-8 writer emitted,
                // so the returned string starts with the declaration or the root element.
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    retVal = reader.ReadToEnd();
                }
            }

            return retVal;
        }

        public static T FromXml<T>(XElement element)
        {
            using (var reader = element.CreateReader())
            {
                return (T)GetOrCreateSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Takes a file path, not XML text, so the string returned by ToXml cannot be passed here;
        /// parse it into an XElement and use that overload instead.
        /// </summary>
        public static T FromXml<T>(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
            {
                return (T)GetOrCreateSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static T FromXml<T>(byte[] buffer)
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(buffer), Encoding.UTF8))
            {
                return (T)GetOrCreateSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private static XmlSerializer GetOrCreateSerializer(Type type)
        {
            XmlSerializer serializer = null;
            lock (serializerCache)
            {
                if (!serializerCache.TryGetValue(type, out serializer))
                {
                    // FromTypes returns one serializer for each requested type, so index 0 holds
                    // the serializer for type.
                    serializer = XmlSerializer.FromTypes(new[] { type })[0];
                    serializerCache.Add(type, serializer);
                }
            }

            return serializer;
        }
    }
}
