using System;

namespace CV.WebServer.Services
{
    /// <summary>
    /// A parameter, header or credential is missing or cannot be converted.
    /// </summary>
    public class ParameterException : Exception
    {
        public ParameterException(string message, string method) : base(message)
        {
            Source = method;
        }
    }
}
