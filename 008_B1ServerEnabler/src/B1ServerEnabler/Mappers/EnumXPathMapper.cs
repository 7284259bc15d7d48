/*
 * Adds link attributes in a fixed namespace to enum-valued elements of a B1 XML document: the link
 * type, a code-set page path built from the enum name, and the display text for the element's
 * text, looked up by enum value rather than db value. ParentXPath and ChildNodeName say where the
 * element sits, and ProcessMissingLink creates it first when the caller found it absent.
 */
using System;
using System.Xml;

namespace B1ServerEnabler.Mappers
{
    public class EnumXPathMapper : IXPathMapper
    {
        #region members and properties

        private string parentXPath;
        private string childNodeName;
        private string b1Enum;

        public string ParentXPath {
            get { return parentXPath; }
            set { parentXPath = value; }
        }
        public string ChildNodeName
        {
            get { return childNodeName; }
            set { childNodeName = value; }
        }

        #endregion

        #region constructors
        public EnumXPathMapper() { }

        public EnumXPathMapper(string parentXPath, string childNodeName, string b1Enum)
        {
            this.parentXPath = parentXPath;
            this.childNodeName = childNodeName;
            this.b1Enum = b1Enum;
        }
        #endregion

        #region implementation of IXpathMapper
        public void ProcessLink(XmlElement b1Element, string language)
        {
            string linkTypePath = "http://www.vendor.example/v1.0/b1Link";
            b1Element.SetAttribute("linkType", linkTypePath, "enum");

            string codeSetUrl = "/codeSet/" + b1Enum.ToString() + ".aspx";
            b1Element.SetAttribute("codeSet", linkTypePath, codeSetUrl);

            // The text is compared exactly, so whitespace-only text still triggers a lookup, which
            // then yields null unless the code set has such a code.
            if (!String.Empty.Equals(b1Element.InnerText))
            {
                string displayText = CodeSetManager.GetDisplayByEnumValue(b1Enum.ToString(), b1Element.InnerText, language);
                b1Element.SetAttribute("displayText", linkTypePath, displayText);
            }
        }

        /// <summary>
        /// The new element is empty, so ProcessLink gives it linkType and codeSet but never
        /// displayText; it is created with no namespace and appended as the parent's last child.
        /// </summary>
        public void ProcessMissingLink(XmlDocument doc, XmlElement parentB1Element, string language)
        {
            XmlElement b1Element = doc.CreateElement(childNodeName);
            parentB1Element.AppendChild(b1Element);
            this.ProcessLink(b1Element, language);
        }
        #endregion

    }
}
