/*
 * Sends the XML typed into tbXML to an Enabler transaction-insert URL and writes the reply body
 * into tbStatus. The URL is built from the configured host, the optional company and the
 * transaction type. Each request is created by ConfigureEnablerRequest, which attaches the
 * configured HTTP credentials when a username is set. DoEnablerGet and DoEnablerPost use the same
 * request setup and parse the UTF-8 reply into an XmlDocument. FormatXml renders a node as
 * indented XML text.
 */
using System;
using System.Data;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;

using B1ServerEnabler.Config;
using Ionic.Zip;

public partial class TestPage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    // ***************************
    // ***** Utility Methods *****
    // ***************************

    // ****** Enabler connection methods *********************
    private static XmlDocument DoEnablerGet(string url)
    {
        // The whole body is read into a string before parsing, so a reply that is not well-formed
        // XML makes dom.Load throw, and that exception reaches the caller.
        HttpWebRequest request = ConfigureEnablerRequest(url);

        HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
        Stream respStream = resp.GetResponseStream();

        Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
        StreamReader respStreamReader = new StreamReader(respStream, enc);
        StringReader stringreader = new StringReader(respStreamReader.ReadToEnd());
        XmlTextReader reader = new XmlTextReader(stringreader);

        XmlDocument dom = new XmlDocument();
        dom.Load(reader);
        reader.Close();

        return dom;

    }

    private static XmlDocument DoEnablerPost(string xmlPostString, string url)
    {
        // Post to the Enabler
        HttpWebRequest request = ConfigureEnablerRequest(url);
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";

        // dump the xml to be posted to the enabler
        byte[] data = Encoding.UTF8.GetBytes(xmlPostString);
        // ContentLength is the UTF-8 byte count, not the character count, and must be set before
        // the request stream is opened; for example "é" is one character but two bytes.
        request.ContentLength = data.Length;
        Stream requestStream = request.GetRequestStream();
        requestStream.Write(data, 0, data.Length);
        requestStream.Close();

        // post it and get the response
        HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
        Stream respStream = resp.GetResponseStream();

        Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
        StreamReader respStreamReader = new StreamReader(respStream, enc);

        XmlDocument dom = new XmlDocument();
        dom.Load(respStreamReader);

        return dom;
    }

    private static HttpWebRequest ConfigureEnablerRequest(string url)
    {
        string UserID = B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Username;
        string Password = B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Password;

        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        // With a null or empty username no credentials are set and the request goes out without
        // authentication.
        if (UserID != null && !UserID.Equals(string.Empty))
        {
            request.Credentials = new NetworkCredential(UserID, Password);
        }
        return request;
    }
    // ******* End of section for Enabler connection *************

    protected void btnDoUpdate_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Insert an object into SAP Business One
    /// </summary>
    protected void btnInsert_Click(object sender, EventArgs e)
    {
        string xml = tbXML.Text;

        string url = B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Host;

        if (txtCompany.Text != string.Empty) { url += "/" + txtCompany.Text.ToString(); }

        string transtype = txtTransType.Text.Trim();
        if (transtype != string.Empty)
        {
            // Build the Uri
            HttpWebRequest request = null;
            string uri = url + "/transaction/insert/" + transtype + ".aspx";
            lblUri.Text = uri;
            request = ConfigureEnablerRequest(uri);

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            // dump the xml to be posted to the enabler
            byte[] data = Encoding.UTF8.GetBytes(xml);
            request.ContentLength = data.Length;
            // Writing the body happens outside the try below, so a connection failure here
            // propagates out of the handler instead of reaching the WebException handling.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();

            string xmlResponse = string.Empty;
            try
            {
                // post it and get the response
                HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
                Stream respStream = resp.GetResponseStream();

                Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader respStreamReader = new StreamReader(respStream, enc);
                xmlResponse = respStreamReader.ReadToEnd();
                tbStatus.Text = xmlResponse;
            }
            catch (WebException webEx)
            {
                // A ProtocolError carries the server's HTTP error response, and its body is shown
                // in tbStatus. Other failure kinds, such as timeouts, leave tbStatus unchanged.
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    var resp = (HttpWebResponse)webEx.Response;
                    try
                    {
                        using (Stream respStream = resp.GetResponseStream())
                        using (StreamReader respStreamReader = new StreamReader(respStream))
                        {
                            string xmlResp = respStreamReader.ReadToEnd();
                            tbStatus.Text = xmlResp;
                        }
                    }
                    catch (WebException)
                    {
                    }
                }
            }

        }
    }

    private string FormatXml(XmlNode xmlNode)
    {
        StringBuilder sb = new StringBuilder();
        using (StringWriter sw = new StringWriter(sb))
        {
            using (XmlTextWriter tx = new XmlTextWriter(sw))
            {
                // Indented output puts each child element on its own line. WriteTo writes the node
                // itself as well as its children, and disposing the writers flushes them before sb
                // is read.
                tx.Formatting = Formatting.Indented;
                xmlNode.WriteTo(tx);
            }
        }

        return sb.ToString();

    }


}
