/*
 * Marks local-folder input as XML content and exposes B1ObjectKey, which is serialized as an XML
 * attribute.
 */
using B1WebAPI.WorkFlow.DAL.Entity;
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public class LocalXmlFile : LocalFileBase, IXmlInput
    {
        [XmlAttribute]
        public string B1ObjectKey { get; set; }

        protected override ContentType Content
        {
            get { return ContentType.Xml; }
        }
    }
}
