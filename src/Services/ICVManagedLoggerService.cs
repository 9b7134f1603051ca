/*
 * Logging contract; when the method argument is omitted, it gets the calling member's name.
 */
using System;
using System.Runtime.CompilerServices;

namespace CV.WebServer.Services
{
    public interface ICVManagedLoggerService
    {
        void Write(Severity severity, string message, [CallerMemberName] string method = "");

        void Write(Severity severity, Exception exception, [CallerMemberName] string method = "");
    }
}
