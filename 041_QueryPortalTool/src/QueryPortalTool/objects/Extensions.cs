using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web.SessionState;

namespace QueryPortalTool.objects
{
    /// <summary>
    /// Small readers the SSO helpers call on sessions, query strings, settings and anonymous
    /// parameter objects.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The session value as text, or null when the key holds nothing.
        /// </summary>
        public static string ValueAsString(this HttpSessionState session, string key)
        {
            return session[key]?.ToString();
        }

        /// <summary>
        /// The value of the key, or null when the collection does not have it.
        /// </summary>
        public static string Value(this NameValueCollection collection, string key)
        {
            return collection[key];
        }

        /// <summary>
        /// True when the text is "true" (in any case when ignoreCase); null or other text is false.
        /// </summary>
        public static bool EqualsTrue(this string value, bool ignoreCase)
        {
            return value != null && string.Equals(value.Trim(), "true", ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Replaces only the last occurrence of oldValue.
        /// </summary>
        public static string ReplaceLast(this string value, string oldValue, string newValue)
        {
            int index = value.LastIndexOf(oldValue, StringComparison.Ordinal);
            return index < 0 ? value : value.Remove(index, oldValue.Length).Insert(index, newValue);
        }

        /// <summary>
        /// The properties of a parameter object (such as new { eMail }) as query parameters, one
        /// per property, named as the property.
        /// </summary>
        public static KeyValuePair<string, object>[] ToQueryParametersArray(this object parameters)
        {
            return TypeDescriptor.GetProperties(parameters).Cast<PropertyDescriptor>()
                .Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(parameters)))
                .ToArray();
        }
    }
}
