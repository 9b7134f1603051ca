/*
 * Attribute holding two read-only flags, set by its constructor, for logging the request body and
 * the response body.
 */
using System;

namespace CV.WebServer.Controllers
{
    public class CVRequestResponseLogAttribute : System.Attribute
    {
        public bool LogRequestBody { get; }
        public bool LogResponseBody { get; }
        public CVRequestResponseLogAttribute(bool logRequestBody, bool logResponseBody)
        {
            LogRequestBody = logRequestBody;
            LogResponseBody = logResponseBody;
        }
    }
}
