/*
 * Turns message XML into a typed message and reports its class.
 */
using System;
using XmlManagedMsg;

namespace CV.WebServer.Services
{
    public interface IXMLMessageHelperService
    {
        ProcessingInfoBase ConvertToObject(string xml, out Type messageClass);
    }
}
