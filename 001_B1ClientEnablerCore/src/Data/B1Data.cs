/*
 * Parses an XML reply into typed fields: request type, URI, status, error markup, schema digest
 * and, when no error is reported, a separate payload document. Init does all the parsing. The
 * string constructor calls it, while the empty constructor that subclasses use leaves every field
 * unset. The namespace manager built for the reply is kept and reused by the XPath helpers, so
 * payload queries can use the b1Reply, b1Link and xs prefixes.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using B1ClientEnabler.Core.UOW;
using B1ServerEnabler.Utils;

namespace B1ClientEnabler.Core.Data
{
	public enum B1EnablerRequestType
	{
		Query, Object, Schema, Choices, UOW, CodeSet
	}
	public enum B1Status
	{
		OK,ERROR,NOT_LICENSED
	}

    public abstract class B1Data
    {
        private B1EnablerRequestType requestType;
        private string uri;
        private B1Status status;
        private XmlDocument payloadDocument;
        private XmlNamespaceManager payloadNamespaceManager;
        private string errorXml;
        private string schemaDigest;
        private ClientUOW uow;

        public B1Data(string xml)
        {
            Init(xml);
        }
		
        public void Init(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the reply
            // references.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNamespaceManager NamespaceManager = new XmlNamespaceManager(doc.NameTable);
            NamespaceManager.AddNamespace("b1Reply", B1ServerEnabler.Utils.WireNamespaces.B1Reply);
            NamespaceManager.AddNamespace("b1Link", B1ServerEnabler.Utils.WireNamespaces.B1Link);
            NamespaceManager.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
            NamespaceManager.PushScope();

            XmlNode requestTypeNode = doc.SelectSingleNode("/b1Reply:response/@requestType",NamespaceManager);
            string requestTypeString = requestTypeNode.InnerText;
            // Parsing ignores case, so requestType="query" yields Query; a value not in the enum
            // makes Enum.Parse throw.
            requestType = (B1EnablerRequestType)Enum.Parse(typeof(B1EnablerRequestType),requestTypeString,true);
          
            XmlNode uriNode = doc.SelectSingleNode("/b1Reply:response/b1Reply:uri",NamespaceManager);
            uri = uriNode.InnerText;
            
            XmlNode statusNode = doc.SelectSingleNode("/b1Reply:response/b1Reply:status",NamespaceManager);
            string statusString = statusNode.InnerText;
            status = (B1Status)Enum.Parse(typeof(B1Status),statusString,true);
             
            XmlNode errorNode = doc.SelectSingleNode("/b1Reply:response/b1Reply:error",NamespaceManager);
            // InnerXml is the error element's child markup; an empty string means no error, and
            // that gates payload loading below.
            errorXml = errorNode.InnerXml;

            XmlNode schemaNode = doc.SelectSingleNode("/b1Reply:response/b1Reply:payload/@schemaDigest",NamespaceManager);
            schemaDigest = schemaNode.InnerText;

            if (errorXml.Length == 0)
            {
                // The payload document is built from the payload element's children, so they must
                // form a single root: <payload><uow>…</uow></payload> gives a document rooted at
                // uow. When an error is present, payloadDocument is not reassigned.
                XmlNode payloadNode = doc.SelectSingleNode("/b1Reply:response/b1Reply:payload",NamespaceManager);
                payloadDocument = new XmlDocument();
                payloadDocument.XmlResolver = null;
                payloadDocument.LoadXml(payloadNode.InnerXml);
            }
            // Stored after parsing so the helpers below resolve the same prefixes when querying
            // the payload.
            payloadNamespaceManager = NamespaceManager;
        }

        public B1Data()
        {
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
        public string PayloadXML
        {
            get { return payloadDocument.InnerXml; }
        }
        public XmlDocument Payload
        {
            get { return payloadDocument; }
        }
        public string ErrorXML
        {
            get { return errorXml; }
        }
        public ClientUOW UOW
        {
            get 
            {
                return this.uow;
            }
            set 
            {
                this.uow = value;
            }
        }
        public string SchemaDigest
        {
            get { return schemaDigest; }
        }

        public string GetXPathValueFromPayload(string xPath)
        {
            XmlNode xmlNode = GetXPathNodeFromPayload(xPath);

            if (xmlNode != null)
            {
                return xmlNode.InnerText;
            }

            // A missing node yields an empty string rather than null.
            return string.Empty;
        }
        public XmlNode GetXPathNodeFromPayload(string xPath)
        {
            // Paths run against the payload document, not the reply, so /uow/status addresses the
            // payload's own root.
            return this.payloadDocument.SelectSingleNode(xPath, payloadNamespaceManager);
        }
    }
}
