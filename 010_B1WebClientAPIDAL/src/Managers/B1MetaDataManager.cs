/*
 * Fetches field metadata from the service and turns the reply into typed objects: user-defined
 * field lists per table and field sets per object. Both methods build a path from a fixed folder
 * plus the name with ".aspx" and run it through the base class GET, which may hit the cache. They
 * then look inside the reply's response/payload elements for the expected root element. If it is
 * absent, they fail with the name of the node actually found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Uri;
using System.IO;              //For TextReader

using System.Xml.Serialization; //For XmlSerializer 

using B1ServerEnabler.Utils.DTO;
using B1ClientEnabler.Core.UOW;

namespace B1WebClientAPI.DAL.Managers
{
    class B1MetaDataManager : BaseManager    {

        internal List<UDFMeta> RetrieveUDFMetaForTable(string tableName)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("udfmeta", true);
            pathBuilder.AppendFile(tableName + ".aspx");
            

            var response = ExecuteRequest(pathBuilder);
            XNamespace rns = REPLY_NAMESPACE;
            var payloadElement = response.Elements(rns + "response").Elements(rns + "payload").FirstOrDefault();

            // The payload's child root is in no namespace, unlike response and payload, which use
            // the reply namespace.
            var node = payloadElement.Elements("ArrayOfUDFMeta").FirstOrDefault();

            if (node == null)
            {
                // Report the first node under payload so the message shows what came back instead;
                // an empty payload reports "-null-".
                var nodeFound = payloadElement.Descendants().FirstOrDefault();
                var nodeFoundName = nodeFound == null ? "-null-" : nodeFound.Name.ToString();
                throw new Exception("A list of UDFMeta objects was not returned by the B1WebAPI as expected.  Expected <ArrayOfUDFMeta>  but found a <" + nodeFoundName + "> node instead.");
            }
            TextReader reader = new StringReader(node.ToString(SaveOptions.DisableFormatting));

            // A List<UDFMeta> serializer expects the root element ArrayOfUDFMeta by default, which
            // is why that name is checked above.
            XmlSerializer serializer = new XmlSerializer(typeof(List<UDFMeta>));
            return (List<UDFMeta>)serializer.Deserialize(reader);
        }

        internal B1ObjectFields RetrieveFieldMetaForObject(string objectName)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("fieldmeta", true);
            pathBuilder.AppendFile(objectName + ".aspx");
            

            var response = ExecuteRequest(pathBuilder);
            XNamespace rns = REPLY_NAMESPACE;
            var payloadElement = response.Elements(rns + "response").Elements(rns + "payload").FirstOrDefault();

            var node = payloadElement.Elements("B1ObjectFields").FirstOrDefault();

            if (node == null)
            {
                var nodeFound = payloadElement.Descendants().FirstOrDefault();
                var nodeFoundName = nodeFound == null ? "-null-" : nodeFound.Name.ToString();
                throw new Exception("A B1ObjectFields objects was not returned by the B1WebAPI as expected.  Expected <B1ObjectFields>  but found a <" + nodeFoundName + "> node instead.");
            }

            return B1ObjectFields.LoadFromXMLString(node.ToString(SaveOptions.DisableFormatting), false);
        }
        
    }
}
