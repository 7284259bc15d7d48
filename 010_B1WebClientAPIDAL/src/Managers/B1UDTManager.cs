/*
 * Reads and writes user-defined table rows under the udt folder, with B1UDTXmlSerializer used in
 * both directions. Reads are GETs that may use the cache; writes are POSTs that return the reply
 * as text.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Uri;
using System;
using System.Linq;
using System.Xml.Linq;
using B1ClientEnabler.Core.UOW;

namespace B1WebClientAPI.DAL.Managers
{

    class B1UDTManager : BaseManager
    {

        internal EavObject Retrieve(string udtType, string idValues)
        {
            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("udt", true);
            pathBuilder.AppendFolder(udtType, true);
            // The caller passes the ids already joined; the string is used unchanged as the file
            // name.
            pathBuilder.AppendFile(idValues + ".aspx");
            

            var response = ExecuteRequest(pathBuilder);

            var serializer = new B1UDTXmlSerializer();
            return serializer.Deserialize(response);
        }
        internal string Send(EavObject obj, string udtType, params object[] idValues)
        {
            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("udt", true);
            // With no ids the table name itself takes ".aspx" as the file; otherwise the ids are
            // joined with "~", as in "A~B.aspx".
            if (idValues.Count() > 0)
            {
                pathBuilder.AppendFolder(udtType, true);
                pathBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");
            }
            else
            {
                pathBuilder.AppendFolder(udtType, false);
                pathBuilder.Path += ".aspx";

            }
            

            var serializer = new B1UDTXmlSerializer();
            XDocument xml = serializer.Serialize(obj);
            return ExecuteRequest(pathBuilder, xml.ToString()).ToString();
        }
    }
}
