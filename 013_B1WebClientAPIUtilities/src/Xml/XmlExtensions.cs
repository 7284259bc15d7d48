/*
 * Extension methods that read a named attribute or direct child element and return its value as
 * text, int or bool. They fall back to null, 0 or false when the node is missing.
 */
using System.Xml.Linq;

namespace B1WebClientAPI.Utilities.Xml
{
    public static class XmlExtensions
    {
        public static string GetAttributeStringValue(this XElement root, XName name)
        {
            string value = null;
            XAttribute attribute = root.Attribute(name);
            if (attribute != null)
            {
                value = attribute.Value;
            }
            return value;
        }

        public static int GetAttributeIntegerValue(this XElement root, XName name)
        {
            int value = 0;
            XAttribute attribute = root.Attribute(name);
            if (attribute != null)
            {
                // TryParse sets value to 0 when parsing fails, so "abc" and a missing attribute both
                // give 0.
                int.TryParse(attribute.Value, out value);
            }
            return value;
        }

        public static bool GetAttributeBooleanValue(this XElement root, XName name)
        {
            bool value = false;
            XAttribute attribute = root.Attribute(name);
            if (attribute != null)
            {
                // bool.TryParse ignores case and sets false on failure, so "True" gives true while
                // "1" or "yes" give false.
                bool.TryParse(attribute.Value, out value);
            }
            return value;
        }

        public static string GetElementStringValue(this XElement root, XName name)
        {
            string value = null;
            // Element returns only the first direct child with this name, and Value joins the text
            // of all its descendants, so nested markup comes back flattened.
            XElement element = root.Element(name);
            if (element != null)
            {
                value = element.Value;
            }
            return value;
        }

        public static int GetElementIntegerValue(this XElement root, XName name)
        {
            int value = 0;
            XElement element = root.Element(name);
            if (element != null)
            {
                // As with the attribute readers, text that is not an int gives 0, the same result
                // as a missing element.
                int.TryParse(element.Value, out value);
            }
            return value;
        }

        public static bool GetElementBooleanValue(this XElement root, XName name)
        {
            bool value = false;
            XElement element = root.Element(name);
            if (element != null)
            {
                bool.TryParse(element.Value, out value);
            }
            return value;
        }

    }
}
