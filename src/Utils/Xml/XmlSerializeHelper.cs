using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SolriTor.Utils.Xml
{
    /// <summary>
    /// Turns one object into XML text and back with XmlSerializer.
    /// </summary>
    public static class XmlSerializeHelper
    {
        public static T DeSerializer<T>(string xmlText)
        {
            using (StringReader reader = new StringReader(xmlText))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The element alone, with no declaration and no xmlns attributes, so that it can be put into
        /// an InnerXml and its first attribute is its own.
        /// </summary>
        public static string XmlSerializeExt<T>(T obj)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, obj, namespaces);
                }
                return stringWriter.ToString();
            }
        }
    }
}
