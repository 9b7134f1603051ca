// Replacement of the XmlManagedMsg message library, which is not served anywhere: only the members
// this project calls, encoding messages with XmlSerializer.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace XmlManagedMsg
{
    /// <summary>
    /// Base of every message passed to the backend.
    /// </summary>
    public class ProcessingInfoBase
    {
    }

    /// <summary>
    /// XPaths that must find a node in a message's XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MandatoryFields : Attribute
    {
        public string[] xPaths { get; }

        public MandatoryFields(params string[] xPaths)
        {
            this.xPaths = xPaths;
        }
    }

    public static class XMLEncoder
    {
        public static string encode(object message)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(message.GetType()).Serialize(writer, message, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            }
            return text.ToString();
        }

        public static string encodeForLogging(object message) => message == null ? "null" : encode(message);
    }

    public static class XMLDecoder
    {
        /// <summary>
        /// The message whose class is named like the root element, or null when there is no such class.
        /// </summary>
        public static object ReadXml(string xml)
        {
            var root = XElement.Parse(xml).Name.LocalName;
            var messageClass = typeof(ProcessingInfoBase).Assembly.GetTypes().FirstOrDefault(t => t.Name == root && t.IsSubclassOf(typeof(ProcessingInfoBase)));
            return messageClass == null ? null : new XmlSerializer(messageClass).Deserialize(new StringReader(xml));
        }
    }
}
