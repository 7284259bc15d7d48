/*
 * Sends an EavObject as a message: it is serialized to XML with B1MessageServiceXmlSerializer and
 * posted as the body to message/send.aspx. The reply document comes back unparsed as a string.
 */
using System.Xml.Linq;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Parsers;
using B1WebClientAPI.Utilities.Uri;

namespace B1WebClientAPI.DAL.Managers
{
    internal class B1MessageServiceManager : BaseManager
    {
        internal string Send(EavObject obj)
        {
            UriPathBuilder urlBuilder = new UriPathBuilder();
            urlBuilder.AppendFolder("message", true);
            urlBuilder.AppendFile("send.aspx");

            B1MessageServiceXmlSerializer serMessageSerializer = new B1MessageServiceXmlSerializer();
            XDocument queryStringXML = serMessageSerializer.Serialize(obj);
            return ExecuteRequest(urlBuilder, queryStringXML.ToString()).ToString();

        }
    }
}
