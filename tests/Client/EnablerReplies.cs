using System.Xml;
using Newtonsoft.Json;

namespace Suite.Tests.Client
{
    // Replies as the enabler (008's B1EnablerModule) writes them: its XML envelope template, and
    // for JSON the same envelope without namespace put through Json.NET's SerializeXmlNode.
    internal static class EnablerReplies
    {
        private const string XML_ENVELOPE_TEMPLATE = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><b1Reply:response requestType=\"{0}\" xmlns:b1Reply=\"http://www.vendor.example/2006/b1Reply\"><b1Reply:uri>{1}</b1Reply:uri><b1Reply:status>{2}</b1Reply:status><b1Reply:payload schemaDigest=\"{5}\">{3}</b1Reply:payload><b1Reply:error>{4}</b1Reply:error></b1Reply:response>";
        private const string JSON_ENVELOPE_TEMPLATE = "<response requestType=\"{0}\"><uri>{1}</uri><status>{2}</status><payload schemaDigest=\"{5}\">{3}</payload><error>{4}</error></response>";

        public const string NOT_LICENSED_TEMPLATE = "<message>A welnoTra product license could not be found. Please contact your SAP Business One partner to obtain a license, or contact us at support@vendor.example for more information.</message>";

        public static string Envelope(string status, string payload, string error = "", string uri = "/query/Customers.aspx")
        {
            return string.Format(XML_ENVELOPE_TEMPLATE, "schema", uri, status, payload, error, "");
        }

        public static string JsonEnvelope(string status, string payload, string error = "", string uri = "/query/Customers.aspx")
        {
            var doc = new XmlDocument();
            doc.LoadXml(string.Format(JSON_ENVELOPE_TEMPLATE, "schema", uri, status, payload, error, ""));
            return JsonConvert.SerializeXmlNode(doc);
        }

        public static string Error(string message)
        {
            return "<message>" + message + "</message><exceptionType>System.Exception</exceptionType><stackTrace>at QueryRunner</stackTrace>";
        }
    }
}
