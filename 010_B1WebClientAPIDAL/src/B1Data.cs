/*
 * Turns a reply from the B1 enabler into a request type, URI, status, error text and payload, read
 * from XML by Init or from JSON by InitJson. Init loads the whole reply and reads each field under
 * the response element by XPath, using the b1Reply, b1Link and xs prefixes. It then either loads
 * the payload element's contents as a separate document or records the error message, and it keeps
 * the namespace manager for later payload lookups. A NOT_LICENSED status throws instead of
 * returning. The parameterless constructor sets nothing, so Init or InitJson must run before any
 * property is read.
 */
using System;
using System.Xml;
using log4net;
using B1WebClientAPI.Utilities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace B1WebClientAPI.DAL
{
    // SERIALIZED OBJECT - DO NOT CHANGE PUBLIC INTERFACE WITHOUT SYNCING YOUR CHANGES WITH THE B1 ENABLER
    public class B1Data 
    {
        private B1EnablerRequestType requestType;
        private string uri;
        private B1Status status;
        private string jsonPayload;
        private XmlDocument payloadDocument;
        private XmlNamespaceManager payloadNamespaceManager;
        private string errorXml;
        private string errorMessage;
        
        public B1Data(string xml)
        {
            Init(xml);    
        }

        public B1Data()
        {
        }

        public virtual void Init(string xml)
        {
            XmlDocument responseDocument = new XmlDocument();
            // With no resolver, LoadXml will not fetch external resources such as DTDs that the
            // reply names.
            responseDocument.XmlResolver = null;
            responseDocument.LoadXml(xml);
            XmlNamespaceManager manager = new XmlNamespaceManager( responseDocument.NameTable );
            manager.AddNamespace( "b1Reply", B1ServerEnabler.Utils.WireNamespaces.B1Reply );
            manager.AddNamespace( "b1Link", B1ServerEnabler.Utils.WireNamespaces.B1Link );
            manager.AddNamespace( "xs", "http://www.w3.org/2001/XMLSchema" );
            manager.PushScope();
            // A missing requestType attribute makes SelectSingleNode return null, so InnerText
            // throws. Enum.Parse with ignoreCase true accepts any casing of a member name and
            // throws ArgumentException for a name that is not a member.
            string requestTypeStr = responseDocument.SelectSingleNode("/b1Reply:response/@requestType", manager).InnerText;
            requestType = (B1EnablerRequestType)Enum.Parse(typeof(B1EnablerRequestType), requestTypeStr, true);
            XmlNode uriNode = responseDocument.SelectSingleNode("/b1Reply:response/b1Reply:uri", manager);
            uri = uriNode.InnerText;
            string statusStr = responseDocument.SelectSingleNode("/b1Reply:response/b1Reply:status", manager).InnerText;
            status = (B1Status)Enum.Parse(typeof(B1Status), statusStr, true);
            if (status == B1Status.NOT_LICENSED)
            {
                // The enabler refused the request for want of a licence; its payload holds why.
                throw new B1WebClientException(responseDocument.SelectSingleNode("/b1Reply:response/b1Reply:payload", manager).InnerText);
            }
            // The reply must contain an error element, or errorNode is null and the next line
            // throws. An element that is present but empty means success.
            XmlNode errorNode = responseDocument.SelectSingleNode("/b1Reply:response/b1Reply:error", manager);
            errorXml = errorNode.InnerXml;
            if (errorXml.Length == 0)
            {
                // The payload's inner XML is parsed as a document of its own, so it must have
                // exactly one root element or LoadXml throws.
                XmlNode payloadNode = responseDocument.SelectSingleNode("/b1Reply:response/b1Reply:payload", manager);
                payloadDocument = new XmlDocument();
                payloadDocument.XmlResolver = null;
                payloadDocument.LoadXml(payloadNode.InnerXml);
            }
            else
            {
                // The message element has no prefix, so it only matches an element in no namespace
                // inside the b1Reply error element.
                XmlNode messageNode = responseDocument.SelectSingleNode("/b1Reply:response/b1Reply:error/message", manager);
                errorMessage = messageNode.InnerXml;
            }
            // Kept so that XPath passed to GetXPathNodeFromPayload can use the b1Reply, b1Link and
            // xs prefixes.
            payloadNamespaceManager = manager;
        }

        public virtual void InitJson(string json)
        {
            JObject jobj = JObject.Parse(json);
            JToken responseToken = jobj["response"];
            string requestTypeStr = responseToken["@requestType"].ToString();
            requestType = (B1EnablerRequestType)Enum.Parse(typeof(B1EnablerRequestType), requestTypeStr, true);
            uri = responseToken["uri"].ToString();
            string statusStr = responseToken["status"].ToString();
            status = (B1Status)Enum.Parse(typeof(B1Status), statusStr, true);
            if (status == B1Status.NOT_LICENSED)
            {
                throw new B1WebClientException(responseToken["payload"]["message"].ToString());
            }
            // On this path, a status of ERROR is the only way an error message gets set. errorXml
            // stays null.
            if (status == B1Status.ERROR)
            {
                errorMessage = responseToken["error"]["message"].ToString();
            }
            // PayloadJSON holds the entire reply, serialized again, not just the payload part.
            PayloadJSON = jobj.ToString();
        }

        public B1EnablerRequestType B1RequestType
        {
            get { return requestType; }
        }

        public string URI
        {
            get { return uri; }
        }

        public B1Status Status
        {
            get { return status; }
        }

        public XmlDocument Payload
        {
            get { return payloadDocument; }
        }

        /// <summary>
        /// Throws when there is no payload document, which is the case after an error reply or
        /// after InitJson.
        /// </summary>
        public string PayloadXML
        {
            get { return payloadDocument.InnerXml; }
        }

        public string PayloadJSON
        {
            get { return jsonPayload; }
            private set { jsonPayload = value; }
        }

        public string ErrorXML
        {
            get { return errorXml; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        /// <summary>
        /// Returns an empty string when nothing matches, so a missing node and an empty node look
        /// the same to the caller.
        /// </summary>
        public string GetXPathValueFromPayload(string xPath)
        {
            XmlNode node = GetXPathNodeFromPayload(xPath);
            if (node != null)
            {
                return node.InnerText;
            }
            return string.Empty;
        }

        public XmlNode GetXPathNodeFromPayload(string xPath)
        {
            // Names without a prefix in xPath match only elements in no namespace.
            return payloadDocument.SelectSingleNode(xPath, payloadNamespaceManager);
        }
    }
}
