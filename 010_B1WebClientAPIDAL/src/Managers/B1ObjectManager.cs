/*
 * Reads and writes business objects over the service. Reads GET object/<action>/<type>/<ids>.aspx
 * and return the reply as an EavObject, raw XML text or JSON text. Writes serialize an EavObject
 * to XML with B1ObjectXmlSerializer and POST it under uow/<action>/<type>, returning the reply as
 * XML text or as a deserialized EavObject. Every request goes through BaseManager, whose XML GET
 * path can use the cache while POSTs do not.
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
    class B1ObjectManager : BaseManager
    {
        internal EavObject Retrieve(B1ObjectType objectType, B1ObjectActionType accessType, params object[] idValues)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("object", true);
            pathBuilder.AppendFolder(accessType, true);
            pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), true);
            // Ids are joined with "~": {"C001", 3} gives "C001~3.aspx", and a single id is used as
            // is; an empty id array makes Aggregate throw InvalidOperationException.
            pathBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");
            

            var response = ExecuteRequest(pathBuilder);

            var serializer = new B1ObjectXmlSerializer();
            return serializer.Deserialize(response);
        }

        internal string RetrieveXML(B1ObjectType objectType, B1ObjectActionType accessType, params object[] idValues)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("object", true);
            pathBuilder.AppendFolder(accessType, true);
            pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), true);
            pathBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");
            

            var response = ExecuteRequest(pathBuilder);

            // Returns the whole reply document, envelope included, not only the payload.
            return response.ToString();
        }

        internal string RetrieveJSON(B1ObjectType objectType, B1ObjectActionType accessType, params object[] idValues)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("object", true);
            pathBuilder.AppendFolder(accessType, true);
            pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), true);
            pathBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");
            

            // JSON requests skip the cache and are not parsed here; the text is returned as
            // received.
            return ExecuteRequestJson(pathBuilder);
        }


        internal string Send(B1ObjectType objectType, EavObject obj, B1ObjectActionType accessType, params object[] idValues)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("uow", true);
            pathBuilder.AppendFolder(accessType, true);
            // A null or empty id list is allowed for writes, unlike reads, and changes the shape
            // of the path.
            if (idValues != null && idValues.Count() > 0)
            {
                pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), true);
                pathBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");

            }
            else
            {
                // Without ids the type name is appended with false and ".aspx" is added straight
                // onto Path, so the type name itself becomes the file name.
                pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), false);
                pathBuilder.Path += ".aspx";
            }
            

            var serializer = new B1ObjectXmlSerializer();
            XDocument xml = serializer.Serialize(obj, objectType);

            // Passing the XML string picks the POST overload of ExecuteRequest, so the reply is
            // never cached.
            var response = ExecuteRequest(pathBuilder, xml.ToString());
            return response.ToString();
        }

        internal string PreviewB1ObjectXML(B1ObjectType objectType, EavObject obj, B1ObjectActionType accessType)
        {
            // Only serializes and sends no request, so the XML that Send would post can be
            // inspected.
            var serializer = new B1ObjectXmlSerializer();
            XDocument xml = serializer.Serialize(obj, objectType);
            return xml.ToString();
        }

        internal EavObject SendEavObject(B1ObjectType objectType, EavObject obj, B1ObjectActionType accessType, params object[] idValues)
        {

            UriPathBuilder pathBuilder = new UriPathBuilder();
            pathBuilder.AppendFolder("uow", true);
            pathBuilder.AppendFolder(accessType, true);
            if (idValues != null && idValues.Count() > 0)
            {
                pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), true);
                pathBuilder.AppendFile(idValues.Aggregate((a, b) => a.ToString() + "~" + b.ToString()) + ".aspx");

            }
            else
            {
                pathBuilder.AppendFolder(Enum.GetName(typeof(B1ObjectType), objectType), false);
                pathBuilder.Path += ".aspx";
            }
            

            var serializer = new B1ObjectXmlSerializer();
            XDocument xml = serializer.Serialize(obj, objectType);
           
            var response = ExecuteRequest(pathBuilder, xml.ToString());
            // The same serializer that built the request reads the reply back into an EavObject.
            return serializer.Deserialize(response);
        }

    }
}
