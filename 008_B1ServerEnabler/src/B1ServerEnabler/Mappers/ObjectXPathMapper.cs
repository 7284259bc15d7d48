using System;
using System.Xml;
using B1ServerEnabler.Utils;

namespace B1ServerEnabler.Mappers
{
    /// <summary>
    /// Adds object link attributes (choices, display and edit links of the B1 object whose key is
    /// the element's value) to elements chosen by parent XPath and child name in an exported
    /// document, as ObjectSchemaMapper does for query columns.
    /// </summary>
    public class ObjectXPathMapper : IXPathMapper
    {
        public ObjectXPathMapper() { }

        public ObjectXPathMapper(string parentXPath, string childNodeName, SAPbobsCOM.BoObjectTypes objectType)
        {
            ParentXPath = parentXPath;
            ChildNodeName = childNodeName;
            ObjectType = objectType;
        }

        public string ParentXPath { get; set; }
        public string ChildNodeName { get; set; }
        public SAPbobsCOM.BoObjectTypes ObjectType { get; set; }

        public void ProcessLink(XmlElement b1Element, string language)
        {
            b1Element.SetAttribute("linkType", WireNamespaces.B1Link, "object");
            b1Element.SetAttribute("choices", WireNamespaces.B1Link, "/choices/" + ObjectType + ".aspx");

            if (!String.Empty.Equals(b1Element.InnerText))
            {
                b1Element.SetAttribute("displayLink", WireNamespaces.B1Link, "/object/display/" + ObjectType + "/" + b1Element.InnerText + ".aspx");
                b1Element.SetAttribute("editLink", WireNamespaces.B1Link, "/object/edit/" + ObjectType + "/" + b1Element.InnerText + ".aspx");
            }
        }

        public void ProcessMissingLink(XmlDocument doc, XmlElement parentB1Element, string language)
        {
            XmlElement b1Element = doc.CreateElement(ChildNodeName);
            parentB1Element.AppendChild(b1Element);
            this.ProcessLink(b1Element, language);
        }
    }
}
