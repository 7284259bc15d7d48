/*
 * Declares the XML input's B1ObjectKey string as an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public interface IXmlInput
    {
        [XmlAttribute]
        String B1ObjectKey { get; set; }
    }
}
