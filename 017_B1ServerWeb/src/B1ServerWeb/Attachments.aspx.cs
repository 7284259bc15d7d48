/*
 * Test page for attachment calls through the enabler: it looks up an attachment entry, uploads a
 * file, builds update XML and posts it back. Every request URL starts with the company fragment
 * taken from the drop-down. The upload step copies the returned unique file name into
 * tbUniqueFileNameUpdate. The generate step reads that name and writes XML into tbUpdateXML. The
 * update step then posts whatever text tbUpdateXML holds, so the three steps are meant to run in
 * that order, though the user can edit each box between them. Each handler except the panel toggle
 * catches exceptions, logs them and shows the message and stack trace HTML-encoded in litXML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml;
using System.IO;
using B1ServerEnabler.Config;
using System.Reflection;
using log4net;
using B1ServerEnabler.Util;
using System.Xml.Linq;

namespace B1ServerWeb
{
    public partial class Attachments : Page
    {
        /// <summary>
        /// One static logger named after the declaring type, shared by every request to this page.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns "/" plus the selected company, so "X" gives "/X". It returns an empty string
        /// when the selected value is empty, for example when no companies were loaded. The leading
        /// slash lets callers append "/attachment/..." directly.
        /// </summary>
        private string CompanyURLFragment {
            get {
                if (this.ddlCompany.SelectedValue != string.Empty) {
                    return "/" + this.ddlCompany.SelectedValue;
                }
                return string.Empty;
            }
        }

        protected void Page_Load(object sender, EventArgs e) {
            try {
                // Fill the list only on the first request; on postbacks the items come back from
                // view state, and adding them again would duplicate them.
                if (!this.IsPostBack) {
                    this.LoadCompanyDropDownList();
                }
            } catch (Exception ex) {
                // A Literal renders raw HTML, so the error text is encoded before display.
                litXML.Text = Server.HtmlEncode("Page_Load Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                log.Error(ex);
            }
        }

        private void LoadCompanyDropDownList() {
            // Each company's name serves as both the display text and the value, so the value is
            // what goes into request URLs.
            List<CompanyConnectionInfo> companyList = B1EnablerConfigManager.EnablerConfig.CompanyList;
            foreach (CompanyConnectionInfo cc in companyList) {
                this.ddlCompany.Items.Add(new System.Web.UI.WebControls.ListItem(cc.Name, cc.Name));
            }
        }

        /// <summary>
        /// Handles the Click event of the btnGetAttachmentInfo control.
        /// </summary>
        protected void btnGetAttachmentInfo_Click(object sender, EventArgs e) {
            try {
                string absEntry = this.tbAbsEntry.Text.Trim();
                // With company "X" and entry "12" this gives "/X/attachment/12.aspx". Escaping
                // keeps characters such as '/' or spaces in the entry from changing the path. A
                // blank entry leaves the fragment empty.
                string tokenFragment = string.IsNullOrEmpty(absEntry) ? string.Empty : string.Format("{0}/attachment/{1}.aspx", this.CompanyURLFragment,
                                                                                                     Uri.EscapeDataString(absEntry));
                // HyperLink text is rendered unencoded, so it is encoded here; NavigateUrl keeps
                // the raw value.
                infoLink.Text = Server.HtmlEncode(tokenFragment);
                infoLink.NavigateUrl = tokenFragment;
                XmlDocument doc = EnablerInterfaceUtility.DoEnablerGet(tokenFragment);
                // The reply is converted to an XElement so that LINQ to XML can query it.
                XElement root = XElement.Load(new XmlNodeReader(doc));
                XNamespace ns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
                // Only payload is in the B1Reply namespace; the elements below it are unqualified.
                // A missing payload makes Element return null, and the resulting exception is
                // handled by the catch below.
                if (root.Element(ns + "payload").Element("attachmentInfo") != null) {
                    this.attachmentInfoList.Visible = true;
                    // Each attachment element found anywhere under attachments becomes one row for
                    // the repeater. With absEntry 12 and lineNum 1, DetailLink is
                    // "/attachment/12/1.aspx" and RawLink is "/attachment/12/1/raw.aspx". These
                    // links carry no company fragment.
                    var attachmentInfos = from attachment in root.Element(ns + "payload").Element("attachmentInfo").Element("attachments").Descendants("attachment")
                        select
                        new {
                            LineNum = attachment.Element("lineNum").Value,
                            FileName = attachment.Element("fileName").Value,
                            FileExtension = attachment.Element("fileExtension").Value,
                            DetailLink = string.Format("/attachment/{0}/{1}.aspx", attachment.Element("absEntry").Value, attachment.Element("lineNum").Value),
                            RawLink = string.Format("/attachment/{0}/{1}/raw.aspx", attachment.Element("absEntry").Value, attachment.Element("lineNum").Value)
                        };
                    // The query runs lazily, when DataBind enumerates it.
                    this.attachmentInfoList.DataSource = attachmentInfos;
                    this.attachmentInfoList.DataBind();
                } else {
                    // hide the repeater if nothing to show
                    this.attachmentInfoList.Visible = false;
                }
                // The formatted reply is shown whether or not any attachment rows were found.
                this.litXML.Text = BuildDisplayXMLResult(doc);
            } catch (Exception ex) {
                litXML.Text = Server.HtmlEncode("btnGetAttachmentInfo_Click: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                log.Error(ex);
            }
        }

        /// <summary>
        /// On a status of "OK" (compared case-insensitively), only the payload is shown, or
        /// "{null}" when there is none. Any other status shows the whole reply. A reply without a
        /// status element gives a null node, and the resulting exception reaches the caller's
        /// catch.
        /// </summary>
        private string BuildDisplayXMLResult(XmlDocument doc) {
            string symphonyOutput = null;
            XmlNode statusNode = doc.GetElementsByTagName("status", B1ServerEnabler.Utils.WireNamespaces.B1Reply)[0];
            XmlNode payloadNode = doc.GetElementsByTagName("payload", B1ServerEnabler.Utils.WireNamespaces.B1Reply)[0];
            if (string.Equals("OK", statusNode.InnerText, StringComparison.CurrentCultureIgnoreCase)) {
                if (payloadNode != null) {
                    symphonyOutput = EnablerInterfaceUtility.FormatXml(payloadNode);
                } else {
                    symphonyOutput = "{null}";
                }
            } else {
                symphonyOutput = EnablerInterfaceUtility.FormatXml(doc);
            }
            symphonyOutput = Server.HtmlEncode(symphonyOutput); // encode so that xml doesn't get stripped by the browser
            return symphonyOutput;
        }

        /// <summary>
        /// Handles the Click event of the btnDoUpdate control.
        /// </summary>
        protected void btnDoUpdate_Click(object sender, EventArgs e) {
        }

        /// <summary>
        /// Handles the Click event of the btnUploadFile control.
        /// </summary>
        protected void btnUploadFile_Click(object sender, EventArgs e) {
            try {
                XmlDocument doc = null;
                // The file name is URL-escaped before upload, as it becomes part of the request
                // URL path.
                string fileName = Uri.EscapeDataString(fuAttachment.FileName);
                // The using block disposes the uploaded file stream as soon as the upload call
                // returns.
                using (Stream fileContent = fuAttachment.FileContent) {
                    doc = EnablerInterfaceUtility.UploadAttachmentToB1WebAPI(fileName, fileContent);
                }
                XElement root = XElement.Load(new XmlNodeReader(doc));
                XNamespace ns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
                XElement fileUpload = root.Element(ns + "payload").Element("fileUpload");
                // The unique name is copied only when the fileUpload element exists and its status
                // reads "Success" in any case, so a failed upload leaves the text box unchanged.
                if (fileUpload != null && fileUpload.Element("status").Value.Equals("Success", StringComparison.CurrentCultureIgnoreCase)) {
                    // fill in the text box
                    string uniqueFileName = fileUpload.Element("uniqueFileName").Value;
                    this.tbUniqueFileNameUpdate.Text = uniqueFileName.Trim();
                }

                // update the file upload xml
                this.litFileUploadXML.Text = BuildDisplayXMLResult(doc);
            } catch (Exception ex) {
                litXML.Text = Server.HtmlEncode("btnUploadFile_Click: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                log.Error(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the lbDisplayUpdate control.
        /// </summary>
        protected void lbDisplayUpdate_Click(object sender, EventArgs e) {
            // The exact label text is compared, so any text other than "show attachment update"
            // flips to that text. The panel visibility toggles independently of the label.
            this.lbDisplayUpdate.Text = this.lbDisplayUpdate.Text.Equals("show attachment update") ? "hide attachment update" : "show attachment update";
            this.pnlUpdate.Visible = !this.pnlUpdate.Visible;
        }

        /// <summary>
        /// Handles the Click event of the btnGenerateUpdateXML control.
        /// </summary>
        protected void btnGenerateUpdateXML_Click(object sender, EventArgs e) {
            try {
                string uniqueFileName = this.tbUniqueFileNameUpdate.Text.Trim();
                // An empty name stops here and puts a prompt in the output box instead of XML.
                if (string.IsNullOrEmpty(uniqueFileName)) {
                    this.tbUpdateXML.Text = ".... A uniqueFileName must be provided for a previously uploaded file ....";
                    return;
                }
                // Two-space indentation and no XML declaration, so the box holds only the
                // attachment element.
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings {
                    Indent = true,
                    IndentChars = "  ",
                    OmitXmlDeclaration = true
                };
                StringBuilder builder = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(builder, xmlWriterSettings)) {
                    writer.WriteStartElement("attachment");
                    // The name splits at its last dot: "report.v2.pdf" gives fileName "report.v2"
                    // and extension "pdf". Because the test is index > 0, a name like ".hidden" or
                    // a name without a dot stays whole with an empty extension.
                    int index = uniqueFileName.LastIndexOf('.');
                    string fileName = index > 0 ? uniqueFileName.Substring(0, index) : uniqueFileName;
                    string fileExtension = index > 0 ? uniqueFileName.Substring(index + 1) : string.Empty;
                    writer.WriteElementString("fileName", fileName);
                    writer.WriteElementString("fileExtension", fileExtension);
                    writer.WriteEndElement();
                    writer.Flush();
                }
                this.tbUpdateXML.Text = builder.ToString();
                // The URL label shows where the update will be posted.
                this.lblAttachmentUpdateURL.Text = GenerateAttachmentUpdateURL();
            } catch (Exception ex) {
                litXML.Text = Server.HtmlEncode("btnGenerateUpdateXML_Click: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                log.Error(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnDoUpdate control.
        /// </summary>
        protected void btnDoUpdate_Click1(object sender, EventArgs e) {
            try {
                // The URL is rebuilt from the current text boxes rather than read from the label,
                // so edits made after generating still apply.
                string updatedAttachmentURL = GenerateAttachmentUpdateURL();
                XmlDocument updateResultDocument = EnablerInterfaceUtility.DoEnablerPost(this.tbUpdateXML.Text, updatedAttachmentURL);
                string displayXML = BuildDisplayXMLResult(updateResultDocument);
                this.litUpdateResultXML.Text = displayXML;
            } catch (Exception ex) {
                litXML.Text = Server.HtmlEncode("btnDoUpdate_Click1: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                log.Error(ex);
            }
        }

        /// <summary>
        /// Generates the URL for attachment updates
        /// ie http://{host}/{virtualDirectory}/{companyName}/attachment.aspx
        /// or http://{host}/{virtualDirectory}/{companyName}/attachment/{absEntry}.aspx
        /// Note that you do not need to execute a lookup if the uniqueFileName is known
        /// </summary>
        private string GenerateAttachmentUpdateURL() {
            // With company "X", entry "5" gives "/X/attachment/5.aspx", and a blank entry gives
            // "/X/attachment.aspx".
            string absEntry = tbAbsEntryUpdate.Text.Trim();
            absEntry = string.IsNullOrEmpty(absEntry) ? string.Empty : "/" + absEntry;
            string updatedAttachmentURL = string.Format("{0}/attachment{1}.aspx", this.CompanyURLFragment, absEntry);
            return updatedAttachmentURL;
        }
    }
}
