/*
 * Static helpers for XML held as strings. One parses a string into an XmlDocument; the other two
 * read or write the first node an XPath expression selects. For elements, the read and write
 * helpers both work with inner markup rather than plain text, so values pass as XML fragments.
 */
using System.IO;
using System.Reflection;
using System.Xml;

namespace melreTro
{
    public class Utility
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger
                                           (MethodBase.GetCurrentMethod().DeclaringType);

        public static XmlDocument LoadXmlDocument(string xml)
        {
            log.Debug("Loading XML Document");
            XmlDocument doc = null;
            using (StringReader sr = new StringReader(xml))
            {
                XmlTextReader reader = new XmlTextReader(sr);
                // Setting the resolver to null stops Load from fetching external DTDs or entities.
                reader.XmlResolver = null;
                doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
            }
            log.Debug("XML Document Loaded");
            return doc;
        }

        /// <summary>
        /// Returns the inner markup of the first match, not its text. Escaped characters such as
        /// &amp;amp; stay escaped, and child elements come back as tags. Returns null when nothing
        /// matches.
        /// </summary>
        public static string GetXPathStringValue(XmlDocument doc, string xpath)
        {
            XmlNode el = doc.SelectSingleNode(xpath);
            if (el != null)
            {
                return el.InnerXml;
            }
            return null;
        }

        /// <summary>
        /// Attributes and text nodes take dataValue as their literal value. Elements parse it as
        /// markup, so it must be a well-formed fragment or XmlException is thrown. Returns false
        /// when the XPath matches nothing.
        /// </summary>
        public static bool SetXPathStringValue(XmlDocument doc, string xpath, string dataValue)
        {
            XmlNode el = doc.SelectSingleNode(xpath);
            if (el != null)
            {
                if (el.NodeType != XmlNodeType.Element)
                {
                    el.Value = dataValue;
                }
                else
                {
                    el.InnerXml = dataValue;
                }
                return true;
            }
            return false;
        }
    }
}
