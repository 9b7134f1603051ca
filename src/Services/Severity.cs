/*
 * Log levels that CVManagedLoggerService maps onto Information, Warning and Error.
 */
namespace CV.WebServer.Services
{
    public enum Severity
    {
        Info,
        Warning,
        Error
    }
}
