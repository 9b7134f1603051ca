using System;

namespace CV.WebServer.Services
{
    /// <summary>
    /// The backend answered a message with a non-zero return code.
    /// </summary>
    public class BackendProcessException : Exception
    {
        public enum ErrorType
        {
            InvalidResponse
        }

        public BackendProcessException(ErrorType errorType, int returnCode, string message, string method, int line) : base(message)
        {
            HResult = returnCode;
            Source = $"{errorType} in {method}, line {line}";
        }
    }
}
