/*
 * Maps the project's Severity levels onto Microsoft.Extensions.Logging and tags each entry with
 * the calling member's name.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace CV.WebServer.Services
{
    public class CVManagedLoggerService : ICVManagedLoggerService
    {
        private readonly ILogger<CVManagedLoggerService> _logger;

        public CVManagedLoggerService(ILogger<CVManagedLoggerService> logger)
        {
            _logger = logger;
        }

        public void Write(Severity severity, string message, [CallerMemberName] string method = "")
        {
            // The message goes in as a structured argument, not as the template, so braces in it
            // are not read as placeholders.
            _logger.Log(ToLogLevel(severity), "{Method}: {Message}", method, message);
        }

        public void Write(Severity severity, Exception exception, [CallerMemberName] string method = "")
        {
            _logger.Log(ToLogLevel(severity), exception, "{Method}: {Message}", method, exception.Message);
        }

        /// <summary>
        /// Info, and any value not listed, logs as Information.
        /// </summary>
        private static LogLevel ToLogLevel(Severity severity) => severity switch
        {
            Severity.Error => LogLevel.Error,
            Severity.Warning => LogLevel.Warning,
            _ => LogLevel.Information
        };
    }
}
