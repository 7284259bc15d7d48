/*
 * Marks an HTTP message source as XML; B1ObjectKey names the element whose first descendant value
 * InputBase.HandleXml reads by reflection as each message's key.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    using System.Xml.Serialization;

    public class HTTPXml : HTTPBase, IXmlInput
    {
        private string _B1ObjectKey;

        protected override ContentType Content
        {
            get { return ContentType.Xml; }
        }

        [XmlAttribute]
        public string B1ObjectKey
        {
            get { return _B1ObjectKey; }
            set { _B1ObjectKey = value; }
        }
    }
}
