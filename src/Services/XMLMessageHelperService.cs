/*
 * Decodes message XML and reports its concrete class. A root element with no matching message
 * class gives null for both.
 */
using System;
using XmlManagedMsg;

namespace CV.WebServer.Services
{
    public class XMLMessageHelperService : IXMLMessageHelperService
    {
        public ProcessingInfoBase ConvertToObject(string xml, out Type messageClass)
        {
            var message = XMLDecoder.ReadXml(xml) as ProcessingInfoBase;
            messageClass = message?.GetType();
            return message;
        }
    }
}
