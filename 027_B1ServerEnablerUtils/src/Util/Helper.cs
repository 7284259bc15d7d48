namespace B1ServerEnabler.Util
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// Reads typed values out of business object XML, and removes folders.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// True when the path selects an element that holds a value.
        /// </summary>
        public static bool ValidateData(XElement element, string xpath)
        {
            XElement found = element.XPathSelectElement(xpath);
            return found != null && !string.IsNullOrEmpty(found.Value);
        }

        /// <summary>
        /// The value of the element the path selects, as T: an enum by its member name or number,
        /// a date as B1 writes it (yyyyMMdd) or in invariant form, anything else through
        /// Convert in the invariant culture.
        /// </summary>
        public static T ExtractConvertData<T>(XElement element, string xpath)
        {
            string value = element.XPathSelectElement(xpath).Value;
            Type type = typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, value, true);
            }
            if (type == typeof(DateTime))
            {
                DateTime date;
                if (!DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    date = DateTime.Parse(value, CultureInfo.InvariantCulture);
                }
                return (T)(object)date;
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Deletes the folder with everything in it.
        /// </summary>
        public static void DirectoryDelete(string path)
        {
            Directory.Delete(path, true);
        }
    }
}
