using System;

namespace CV.WebServer.Controllers
{
    /// <summary>
    /// Allows you to specify on a method parameter that null is allowed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AllowNullAttribute : Attribute
    {
    }
}
