using System.Xml.Linq;

namespace B1WebClientAPI.Utilities.Xml
{
    /// <summary>
    /// Read helpers that never throw for a missing attribute or element: a missing node yields
    /// null, 0 or false, and a value that fails to parse also yields 0 or false.
    /// </summary>
    public static class XmlExtensions
    {
        public static string GetAttributeStringValue(this XElement root, XName name)
        {
            string s = null;
            XAttribute attribute = root.Attribute(name);
            if (attribute != null)
            {
                s = attribute.Value;
            }
            return s;
        }

        public static int GetAttributeIntegerValue(this XElement root, XName name)
        {
            int s = 0;
            XAttribute attribute = root.Attribute(name);
            if (attribute != null)
            {
                // TryParse sets s to 0 when parsing fails, so "abc" and a missing attribute both
                // give 0.
                int.TryParse(attribute.Value, out s);
            }
            return s;
        }

        public static bool GetAttributeBooleanValue(this XElement root, XName name)
        {
            bool s = false;
            XAttribute attribute = root.Attribute(name);
            if (attribute != null)
            {
                // Only "true" or "false", in any case and with surrounding spaces allowed, parse;
                // "1" or "yes" give false.
                bool.TryParse(attribute.Value, out s);
            }
            return s;
        }

        public static string GetElementStringValue(this XElement root, XName name)
        {
            string s = null;
            XElement element = root.Element(name);
            if (element != null)
            {
                s = element.Value;
            }
            return s;
        }

        public static int GetElementIntegerValue(this XElement root, XName name)
        {
            int s = 0;
            XElement element = root.Element(name);
            if (element != null)
            {
                // Element.Value joins the text of all descendants, so the element must hold only
                // the number.
                int.TryParse(element.Value, out s);
            }
            return s;
        }

        public static bool GetElementBooleanValue(this XElement root, XName name)
        {
            bool s = false;
            XElement element = root.Element(name);
            if (element != null)
            {
                bool.TryParse(element.Value, out s);
            }
            return s;
        }

    }
}
