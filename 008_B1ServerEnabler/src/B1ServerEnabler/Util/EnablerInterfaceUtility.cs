/*
 * Sends HTTP requests to the B1 web API and turns the responses into XmlDocument, XDocument,
 * XElement, DataSet or JSON strings. Every request is created by ConfigureEnablerRequest, which
 * turns relative paths into absolute ones using the configured host, URL-encodes item and business
 * partner codes, and adds the configured credentials. GetDataFromB1WebAPI and PostDataToB1WebAPI
 * do the actual exchange and read the whole reply body as UTF-8 text, which the public Do* methods
 * then parse. The remaining helpers pull a payload or error node out of a reply, convert between
 * the two XML object models, and find the company name from a request path.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace B1ServerEnabler.Util
{
    public static class EnablerInterfaceUtility
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string FormatXml(XmlNode xmlNode)
        {
            if (xmlNode == null)
            {
                // A null node throws straight away, before any writer is created.
                throw new Exception("Invalid or null xmlNode found!");
            }

            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                // The writer is disposed before the builder is read, so all buffered output has
                // been flushed into the string.
                using (XmlTextWriter tx = new XmlTextWriter(sw))
                {
                    tx.Formatting = System.Xml.Formatting.Indented;
                    xmlNode.WriteTo(tx);
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Gets the payload of a web api request as a DataSet.
        /// </summary>
        public static DataSet DoEnablerGetForDataSet(string url)
        {
            return DoEnablerGetDataSet(url);
        }

        /// <summary>
        /// Gets the payload as XElement.
        /// Use if you want to retrieve payload from web api request.
        /// </summary>
        public static XElement DoEnablerGetForPayloadXElement(string url)
        {
            // The XML reply is parsed once as an XmlDocument and then read into an XElement, so
            // the root element's children can be queried with LINQ to XML.
            XElement xDoc = XElement.Load(new XmlNodeReader(DoEnablerGet(url)));
            XNamespace b1ReplyNamespace = B1ServerEnabler.Utils.WireNamespaces.B1Reply;

            //Errors
            XElement xError = xDoc.Element(b1ReplyNamespace + "error");
            if (xError != null)
            {
                // An empty error element is ignored. A non-empty one is logged and rethrown using
                // its un-namespaced "message" child as the text.
                if (xError.Value != string.Empty)
                {
                    log.Error(new Exception(xError.Value));
                    XElement xMessage = xError.Element("message");
                    throw new Exception("Error from B1WebAPI: " + xMessage.Value);
                }
            }
            
            //Status
            XElement xStatus = xDoc.Element(b1ReplyNamespace + "status");
            if (xStatus != null)
            {
                // A reply with status NOT_LICENSED throws even when no error element is present.
                if (xStatus.Value == "NOT_LICENSED")
                {
                    log.Error(new Exception("B1WebAPI not licensed for selected company!"));
                    throw new Exception("B1WebAPI not licensed for selected company!");
                }
            }

            // Returns null when the reply has no payload element in the reply namespace.
            return xDoc.Element(b1ReplyNamespace + "payload");
        }
        
        public static string DoEnablerGetAsJson(string url, bool prettyFormat = false)
        {
            string jsonString = GetDataFromB1WebAPI(url, "application/json");

            if (prettyFormat)
            {
                // With prettyFormat the JSON is parsed and written again with indentation; the
                // content stays the same and invalid JSON throws here.
                dynamic parsedJson = JsonConvert.DeserializeObject(jsonString);
                jsonString = JsonConvert.SerializeObject(parsedJson, Newtonsoft.Json.Formatting.Indented);
            }

            return jsonString;
        }
        
        public static DataSet DoEnablerGetDataSet(string url)
        {
            StringReader sr = new StringReader(GetDataFromB1WebAPI(url, "text/xml"));
            DataSet ds = new DataSet();
            // ReadSchema makes the DataSet build its tables from an inline schema in the reply,
            // when there is one.
            ds.ReadXml(sr, XmlReadMode.ReadSchema);
            return ds;
        }

        public static XmlDocument DoEnablerGet(string url)
        {
            XmlTextReader r = new XmlTextReader(new StringReader(GetDataFromB1WebAPI(url, "text/xml")));
            // With a null XmlResolver the reader does not fetch external DTDs or entities named in
            // the reply.
            r.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(r);
            r.Close();
            return doc;
        }

        public static XDocument DoEnablerGetAsXDocument(string url)
        {
            return XDocument.Parse(GetDataFromB1WebAPI(url, "text/xml"));
        }

        private static string GetDataFromB1WebAPI(string url, string mimeType)
        {
            HttpWebRequest request = ConfigureEnablerRequest(url);
            // The Accept header chooses the reply format, XML or JSON, that the caller then
            // parses.
            request.Accept = mimeType;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                // The body is decoded as UTF-8 whatever charset the response declares. Error HTTP
                // statuses surface as a WebException from GetResponse, not as a returned string.
                Encoding enc = Encoding.GetEncoding("utf-8");
                using (StreamReader loResponseStream = new StreamReader(responseStream, enc))
                {
                    return loResponseStream.ReadToEnd();
                }
            }
        }
        
        public static XmlDocument DoEnablerPost(string xmlPostString, string url)
        {
            string result = PostDataToB1WebAPI(xmlPostString, url);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(result);
            return doc;
        }

        public static XDocument DoEnablerPostAsXDocument(string xmlPostString, string url)
        {
            return XDocument.Parse(PostDataToB1WebAPI(xmlPostString, url));
        }

        private static string PostDataToB1WebAPI(string xmlPostString, string url)
        {
            HttpWebRequest request = ConfigureEnablerRequest(url);
            request.Method = "POST";

            // The XML text is sent unchanged as the body, under the form content type.
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] byteArray = Encoding.UTF8.GetBytes(xmlPostString);
            // ContentLength is the UTF-8 byte count, not the character count, and it must match
            // the bytes written below.
            request.ContentLength = byteArray.Length;
            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            // The request stream is closed before GetResponse, so the body is complete when the
            // reply is requested.
            dataStream.Close();

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                Encoding enc = Encoding.GetEncoding("utf-8");
                using (StreamReader loResponseStream = new StreamReader(responseStream, enc))
                {
                    return loResponseStream.ReadToEnd();
                }
            }
        }

        public static HttpWebRequest ConfigureEnablerRequest(string url)
        {
            string username = Config.B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Username;
            string password = Config.B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Password;

            // The pattern is not anchored, so a URL containing "http" anywhere is treated as
            // absolute and used as given.
            Regex regex = new Regex("http.*", RegexOptions.IgnoreCase);

            // Codes are encoded only in item or business partner URLs that also contain "object".
            if(url.Contains("oItems") || url.Contains("oBusinessPartners"))
            {
                if(url.Contains("object"))
                {
                    url = GetEncodedUrl(url);
                }
            }

            HttpWebRequest request;

            //if url is local
            if(!regex.Match(url).Success)//not matching, aka local in this case
            {
                // A relative path is appended straight to the configured Host, so the path has to
                // bring its own leading separator if the Host lacks a trailing one.
                request = (HttpWebRequest)WebRequest.Create(Config.B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Host + url);
            }
            else//not a local url, assume we were sent a complete path
            {
                request = (HttpWebRequest)WebRequest.Create(url);
            }

            // Credentials are attached only when a non-empty username is configured; a null
            // password is then passed as it is.
            if (username != null && !username.Equals(String.Empty))
            {
                request.Credentials = new NetworkCredential(username, password);
            }

            return request;
        }

        public static XmlDocument UploadAttachmentToB1WebAPI(string fileName, Stream fs)
        {
            // The relative path goes through ConfigureEnablerRequest, so the configured host and
            // credentials apply. The file name is put in the path without encoding.
            HttpWebRequest request = EnablerInterfaceUtility.ConfigureEnablerRequest(String.Format("/attachment/uploadFile/{0}.aspx", fileName));
            request.Method = "POST";
            request.ContentType = "application/octet-stream";

            // Write file
            using (Stream output = request.GetRequestStream())
            {
                byte[] buffer = new byte[1024];
                int bytesRead;
                // Copies from the stream's current position in 1024-byte chunks until Read returns
                // 0; the caller keeps ownership of fs, and it is not closed here.
                while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                    output.Write(buffer, 0, bytesRead);
                output.Close();
            }

            // Get response
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                Encoding enc = Encoding.GetEncoding("utf-8");
                using (StreamReader loResponseStream = new StreamReader(responseStream, enc))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // The upload reply is parsed as XML, so a non-XML reply throws here.
                    doc.Load(loResponseStream);
                    return doc;
                }
            }
        }

        public static XmlNode GetPayLoadFromXmlDocument(string payloadElement, XmlDocument xDoc, out bool errorStatus)
        {
            errorStatus = false;
            // Takes the first element whose qualified name matches, so the caller must pass the
            // prefix exactly as it appears in the reply, for example "b1Reply:payload".
            XmlNode payload = xDoc.GetElementsByTagName(payloadElement)[0];


            if (payload == null)
            {
                // With no payload, the error element is returned in its place and errorStatus is
                // set. If neither exists the result is null with errorStatus false.
                XmlNode error = xDoc.GetElementsByTagName("b1Reply:error")[0];
                if (error != null)
                {
                    errorStatus = true;
                }

                payload = error;
            }

            return payload;
        }

        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
                return xmlDocument;
            }
        }

        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // MoveToContent moves the reader onto the root element, so XDocument.Load starts
                // from the document element.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }

        public static string ReturnCompanyName(string requestPath)
        {
            var splitCharacter = new[] { '/' };
            var requestParameters = requestPath.Split(splitCharacter);

            string companyName = string.Empty;

            // The first segment counts as a company name only when it is not a request type token
            // and the second segment is one, as in "CompanyA/token/..." with "token" in
            // REQUEST_TYPE_TOKEN_LIST.
            if (requestParameters.Length > 1 && !B1ServerEnabler.Processor.B1RequestFactory.REQUEST_TYPE_TOKEN_LIST.Contains(requestParameters[0])
                && B1ServerEnabler.Processor.B1RequestFactory.REQUEST_TYPE_TOKEN_LIST.Contains(requestParameters[1]))
            {
                companyName = requestParameters[0];
            }

            // Otherwise the first configured company is used, which requires CompanyList to have
            // at least one entry.
            if (string.IsNullOrEmpty(companyName))
            {
                //use default company (first company)
                companyName = Config.B1EnablerConfigManager.EnablerConfig.CompanyList[0].Name;
            }
            return companyName;
        }

        public static string GetEncodedUrl(string url)
        {
            var index = 0;

            if (url.Contains("oItems"))
            {
                // The offset skips the marker and the single character after it: in "/oItems/A 1",
                // IndexOf gives 1, index becomes 8, the code "A 1" is taken and encoded to "A+1".
                index = url.IndexOf("oItems") + 7;
            }
            else if (url.Contains("oBusinessPartners"))
            {
                index = url.IndexOf("oBusinessPartners") + 18;
            }
            if (index > 0)
            {
                var itemCode = url.Substring(index);

                if (itemCode != null)
                {
                    var encodedItemCode = HttpUtility.UrlEncode(itemCode);
                    // Replace swaps every occurrence of the raw code in the URL for its encoded
                    // form.
                    url = url.Replace(itemCode, encodedItemCode);
                }
            }

            return url;
        }
    }
}
