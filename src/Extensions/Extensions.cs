using System;
using System.Collections.Generic;
using System.Reflection;

namespace CV.WebServer.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Strips prefix from the start of path in place and returns true; leaves path unchanged
        /// and returns false when it does not start with prefix. The StartsWith check is
        /// culture-sensitive.
        /// </summary>
        public static bool RemovePrefixForPath(string prefix, ref string path)
        {
            if (path.StartsWith(prefix))
            {
                path = path.Remove(0, prefix.Length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The value that valueSelector reads from the type's TAttribute, or default when the type
        /// has no such attribute.
        /// </summary>
        public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
        {
            var attribute = type.GetCustomAttribute<TAttribute>(true);
            return attribute != null ? valueSelector(attribute) : default;
        }
    }
}
