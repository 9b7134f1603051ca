using System.ComponentModel;

namespace CV.WebServer.Services
{
    public static class CVWebUtil
    {
        /// <summary>
        /// HttpContext.Items keys of the request body's text and of its RequestBodyType.
        /// </summary>
        public const string RequestBodyStr_Key = "RequestBodyStr";
        public const string RequestBodyType_Key = "RequestBodyType";

        public enum RequestBodyType
        {
            XML,
            JSON
        }

        /// <summary>
        /// Throws when the value cannot be converted to T.
        /// </summary>
        public static T ConvertToType<T>(string value) => (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
    }
}
