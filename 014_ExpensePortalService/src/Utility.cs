/*
 * Uploads a local file to an attachment endpoint of the B1 web API and returns the unique file
 * name the server assigns. UploadAttachment opens the file and passes it to
 * UploadAttachmentToB1WebAPI. That method builds an authenticated POST through
 * ConfigureEnablerRequest, streams the bytes and loads the XML reply. UploadAttachment then reads
 * the fileUpload result from that reply. BuildDisplayXMLResult and FormatXml turn a reply into
 * indented, HTML-encoded text for logging. Each request refreshes the shared static unit-of-work
 * field, and failures are logged and end as an empty string rather than an exception.
 */
using System;
using System.Linq;
using log4net;
using System.Reflection;
using System.Xml;
using B1WebClientAPI.DOL;
using System.Web;
using System.Xml.Linq;
using B1ExpensePortal.DOL;
using System.IO;
using System.Net;
using System.Text;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.UOW;

namespace ExpensePortalService
{
    class Utility
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        static ClientUOW uow;

        /// <summary>
        /// Returns an empty string when the file is empty, when the reply has no fileUpload
        /// element, when its status is not "Success", or when any step throws.
        /// </summary>
        public static string UploadAttachment(string filename, string path)
        {
            log.Debug("UploadAttachment.");
            string uniqueFileName = "";
            try
            {
                XmlDocument doc = null;

                // The URL-escaped name becomes part of the request URL path.
                string uploadName = Uri.EscapeDataString(filename);
                // FileShare.ReadWrite lets the file be read while another process still holds it
                // open for writing.
                using (var fs = File.Open(path, FileMode.Open,
                    FileAccess.Read, FileShare.ReadWrite))
                {
                    if (fs.Length > 0)
                    {
                        doc = UploadAttachmentToB1WebAPI(uploadName, fs);
                        XElement xresult = XElement.Load(new XmlNodeReader(doc));
                        XNamespace b1Namespace = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
                        XElement payload = xresult.Element(b1Namespace + "payload");
                        // Unlike payload, fileUpload is looked up without a namespace. A reply
                        // with no payload element makes this line throw, and the catch below turns
                        // that into an empty result.
                        XElement fileUpload = payload.Element("fileUpload");

                        if (fileUpload != null)
                        {
                            if (fileUpload.Element("status").Value.Equals("Success", StringComparison.CurrentCultureIgnoreCase))
                            {
                                log.Debug("Success");
                                uniqueFileName = fileUpload.Element("uniqueFileName").Value;
                                BuildDisplayXMLResult(doc);
                            }
                            else
                            {
                                log.Error(BuildDisplayXMLResult(doc));
                            }
                        }
                        else
                        {
                            log.Debug(xresult.ToString());
                        }
                    }
                    else
                    {
                        log.Error("No file stream");
                    }
                }
                return uniqueFileName;
            }
            catch (Exception ex)
            {
                log.Error("Unable to Upload Attachment. Error: " + ex.ToString());
            }
            return uniqueFileName;
        }

        private static XmlDocument UploadAttachmentToB1WebAPI(string fileName, Stream fs)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                log.Debug("UploadAttachmentToB1WebAPI.");
                fileName = fileName.Replace("/", @"\");
                log.Debug("UploadName:" + fileName);
                // Example: a file named "a b.pdf" arrives escaped as "a%20b.pdf", giving
                // "/attachment/uploadFile/a%20b.pdf.aspx", which ConfigureEnablerRequest appends
                // to the host of the unit of work.
                HttpWebRequest request = ConfigureEnablerRequest(string.Format("/attachment/uploadFile/{0}.aspx", fileName));
                request.Method = "POST";
                request.ContentType = "application/octet-stream";

                Stream stream = request.GetRequestStream();

                byte[] buffer = new byte[1024];
                int bytesRead = 0;

                //Read from the file stream 1KB at a time
                //and write each chunk to the request stream
                while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, bytesRead);
                }
                // The request stream is closed before GetResponse, so the whole body has been sent
                // when the reply is requested.
                stream.Close();
                stream.Dispose();

                Stream ret = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader readStream = new StreamReader(ret, encode);
                doc.Load(readStream);
                ret.Close();
                ret.Dispose();
                readStream.Close();
                readStream.Dispose();
            }
            catch (Exception ex)
            {
                log.Error("Unable to Upload:" + ex.ToString());
            }

            // If any step above throws, the document returned here is still empty, and the
            // caller's parsing of it then fails into the caller's own catch.
            return doc;
        }

        private static HttpWebRequest ConfigureEnablerRequest(string url)
        {
            // Each call overwrites the shared static uow with the registry's current unit of work.
            // Without a manager, no request can be built, and the exception reaches the caller's
            // catch.
            if (B1ClientRegistry.UOWManager != null)
            {
                uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            }
            else
            {
                throw new B1ClientEnablerException("Required UOW Manager has not been set in B1ClientRegistery.");
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uow.Host + url);
            // Credentials are attached only for a non-blank user name; otherwise the request is
            // sent without explicit credentials.
            if (!string.IsNullOrWhiteSpace(uow.UserName))
            {
                request.Credentials = new NetworkCredential(uow.UserName, uow.Password); ;
            }

            return request;
        }

        private static string BuildDisplayXMLResult(XmlDocument doc)
        {

            string xmlResult = null;
            // Only the first status and payload elements in the B1 reply namespace are used. If no
            // status element is present, statusN is null and the comparison below fails.
            XmlNode statusN = doc.GetElementsByTagName("status", B1ServerEnabler.Utils.WireNamespaces.B1Reply)[0];
            XmlNode payloadN = doc.GetElementsByTagName("payload", B1ServerEnabler.Utils.WireNamespaces.B1Reply)[0];

            // An "OK" status shows just the payload, or "{null}" when there is none. Any other
            // status shows the whole reply, so its error details are kept.
            if ("OK".Equals(statusN.InnerText, StringComparison.CurrentCultureIgnoreCase))
            {
                if (payloadN != null)
                {
                    xmlResult = FormatXml(payloadN);
                }
                else
                {
                    xmlResult = "{null}";
                }
            }
            else
            {
                xmlResult = FormatXml(doc);
            }

            // Encoding escapes markup, so "<a/>" becomes "&lt;a/&gt;".
            return HttpUtility.HtmlEncode(xmlResult);
        }

        private static string FormatXml(XmlNode xmlNode)
        {
            //process the nodes
            if (xmlNode == null)
            {
                throw new Exception("Invalid or null xmlNode found!");
            }

            StringBuilder xmlFormatted = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(xmlFormatted))
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented })
            {
                // Writes the node and all its descendants with indentation, through the two
                // writers, into the StringBuilder that is returned.
                xmlNode.WriteTo(xmlTextWriter);
            }

            return xmlFormatted.ToString();

        }
    }
}
