using System;
using System.Linq;
using System.Xml.Linq;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Parsers;

using B1WebClientAPI.Utilities.Uri;

namespace B1WebClientAPI.DAL.Managers
{
    internal class B1UDOManager : BaseManager
    {
        internal EavObject Retrieve(string udoType, string idValues)
        {
            UriPathBuilder urlBuilder = new UriPathBuilder();
            urlBuilder.AppendFolder("udo", true);
            urlBuilder.AppendFolder(udoType, true);
            // idValues goes into the file name unchanged, so composite keys must already be joined
            // by the caller.
            urlBuilder.AppendFile(idValues + ".aspx");

            XDocument result = ExecuteRequest(urlBuilder);

            B1UDOXmlSerializer deSer = new B1UDOXmlSerializer();
            return deSer.Deserialize(result, udoType);
        }

        /// <summary>
        /// Sends an object to the b1WebApi for an UDO modification.  The udoType maps to the udo code registered on the SAP server.
        /// </summary>
        /// <param name="obj">The udo object data to send.</param>
        /// <param name="udoType">The udo code registered on the SAP server</param>
        /// <param name="idValues">The ID's of the udo.  Multiple keys are joined with "~" and added to the URL</param>
        /// <returns>The string response from the URL service</returns>
        internal string Send(EavObject obj, string udoType, params object[] idValues)
        {
            UriPathBuilder urlBuilder = new UriPathBuilder();
            urlBuilder.AppendFolder("udo", true);
            // With ids the path is udo/<type>/<ids>.aspx; with none it is udo/<type>.aspx.
            if (idValues != null && idValues.Count() > 0)
            {
                urlBuilder.AppendFolder(udoType, true);
                // Ids are joined with "~" via ToString, e.g. (12, "A") gives udo/<type>/12~A.aspx;
                // a null id throws NullReferenceException.
                urlBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");
            }
            else
            {
                urlBuilder.AppendFolder(udoType, false);
                urlBuilder.Path += ".aspx";
            }

            var serializer = new B1UDOXmlSerializer();
            XDocument queryStringXML = serializer.Serialize(obj, udoType);
            return this.ExecuteRequest(urlBuilder, queryStringXML.ToString()).ToString();
        }

    }
}
