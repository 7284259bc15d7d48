/*
 * Code-behind for an admin page that tries out an XSLT stylesheet against sample XML. The fetch
 * button loads XML from a relative B1WebAPI path into the input box. The apply button compiles the
 * stylesheet text and adds five header fields as parameters, the extensions configured for the
 * chosen company and a B1EnablerExtension under urn:zed, then writes the indented result to the
 * output box. After a run, the extension object's folder and retry values are copied to labels.
 * Link buttons resize the three text areas and show or hide the help panel, using their own
 * captions as state.
 */
using System;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using log4net;

using B1ServerEnabler.Config;
using B1ServerEnabler.Invoker;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils.XSLT;
using B1WebAPI.XSLT.BaseExtension;

namespace B1ServerWeb
{
    public partial class XsltTest : BaseAdminPage
    {
        /// <summary>
        /// One logger shared by all instances of the page, named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(
                                                MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs on every request, postbacks included; the two time fields get the current server
        /// time only when blank, so typed values survive later postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Filled only on the first request, so each postback does not add the company
                // names a second time.
                LoadCompanyDropDownList();
            }

            if (string.IsNullOrEmpty(tbRawDate.Text.Trim()))
            {
                tbRawDate.Text = DateTime.Now.ToString();
            }

            if (string.IsNullOrEmpty(tbMessageReceivedTimeStamp.Text.Trim()))
            {
                tbMessageReceivedTimeStamp.Text = DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// Only relative URLs reach DoEnablerGet. For example, "OEC/query/_OPPOR_REPORT.aspx" fails
        /// the absolute parse, passes the relative one, and its response is formatted into the
        /// input box; a full http URL parses as absolute and is refused with a message.
        /// </summary>
        protected void btnFetchXML_Click(object sender, EventArgs e)
        {
            // An empty URL box leaves the input XML untouched.
            if (String.IsNullOrEmpty(tbB1WebAPIUrl.Text))
            {
                return;
            }

            Uri serverUri;
            bool isValid = Uri.TryCreate(tbB1WebAPIUrl.Text.Trim(), UriKind.Absolute, out serverUri);
            if (!isValid)
            {
                // Second attempt, made only when the text is not a valid absolute URI.
                isValid = Uri.TryCreate(tbB1WebAPIUrl.Text.Trim(), UriKind.Relative, out serverUri);
            }
            if (!isValid)
            {
                tbInputXML.Text = "Failed to load XML from the specified URL.";
                return;
            }

            // True only when the first, absolute parse succeeded, because the relative attempt
            // runs only after that parse fails.
            if (serverUri.IsAbsoluteUri)
            {
                tbInputXML.Text = "External URLs are not currently supported.\n\n" 
                                + "  Please enter a valid B1WebAPI relative URL (e.g. OEC/query/_OPPOR_REPORT.aspx)";
                return;
            }

            string formattedXml = 
                EnablerInterfaceUtility.FormatXml(EnablerInterfaceUtility.DoEnablerGet(tbB1WebAPIUrl.Text.Trim()));

            tbInputXML.Text = formattedXml;
        }

        /// <summary>
        /// Empty XML or an empty stylesheet returns silently; any failure after that, such as
        /// malformed XML, a stylesheet that will not compile or an unparsable timestamp, lands in
        /// the catch below.
        /// </summary>
        protected void btnApplyTemplate_Click(object sender, EventArgs e)
        {
            string inputXmlString = tbInputXML.Text.Trim();
            string xsltString = tbXSLT.Text.Trim();
            string companyName = ddlCompany.SelectedValue;

            if (string.IsNullOrEmpty(inputXmlString)
                || string.IsNullOrEmpty(xsltString))
            {
                return;
            }

            try
            {
                XmlTextReader inputReader = new XmlTextReader(new StringReader(inputXmlString));
                // With no resolver, neither reader fetches external DTDs or entities named in the
                // pasted text; the same is set on the stylesheet reader.
                inputReader.XmlResolver = null;
                XPathDocument xPathDoc = new XPathDocument(inputReader);
                XslCompiledTransform transform = new XslCompiledTransform();
                XmlTextReader xsltReader = new XmlTextReader(new StringReader(xsltString));
                xsltReader.XmlResolver = null;
                transform.Load(xsltReader);

                XsltArgumentList xslArg = new XsltArgumentList();
                // Parameters use the empty namespace, so the stylesheet reads them as top-level
                // params named DOCDATE, RAWDATE and so on; any it does not declare are ignored.
                xslArg.AddParam("DOCDATE", String.Empty, tbDocDate.Text.Trim());
                xslArg.AddParam("RAWDATE", String.Empty, tbRawDate.Text.Trim());
                xslArg.AddParam("TRANSID", String.Empty, tbTransID.Text.Trim());
                xslArg.AddParam("MESSAGEID", String.Empty, tbMessageID.Text.Trim());
                xslArg.AddParam("RELDOCENTRY", String.Empty, tbRelDocEntry.Text.Trim());

                // Company extensions are registered first; the argument list rejects a second
                // object under one namespace, so a configured one using urn:zed would make the
                // next call throw.
                XSLTExtensionLoader.LoadConfiguredExtensions(companyName, xslArg);

                B1EnablerExtension enablerExtension = new B1EnablerExtension();
                xslArg.AddExtensionObject("urn:zed", enablerExtension);

                // Must be set before Transform runs; DateTime.Parse uses the server culture, which
                // is also the format Page_Load writes.
                DateTime messageReceivedTimeStamp = DateTime.Parse(tbMessageReceivedTimeStamp.Text.Trim());
                enablerExtension.MessageAgingTimestamp = messageReceivedTimeStamp;

                StringBuilder resultString = new StringBuilder();
                XmlWriterSettings setting = new XmlWriterSettings();
                setting.OmitXmlDeclaration = true;
                setting.Indent = true;
                // Disposing the writer flushes it, so the builder holds the complete output only
                // after this block ends.
                using (XmlWriter writer = XmlWriter.Create(resultString, setting))
                {
                    transform.Transform(xPathDoc, xslArg, writer);
                }

                tbResultXML.Text = resultString.ToString();

                // Looked up from the argument list, which returns the same object the stylesheet
                // ran against, so the labels show the values it holds after the run.
                B1EnablerExtension enablerExtInstance = 
                          xslArg.GetExtensionObject("urn:zed") as B1EnablerExtension;

                if (enablerExtInstance != null)
                {
                    lblChangeMessageFolder.Text = enablerExtInstance.ChangeFolder;
                    lblAttemptRetry.Text = enablerExtInstance.AttemptRetry ? "true" : "false";
                }
            }
            catch (Exception ex)
            {
                // Message and stack trace go to the result box as well as to the log.
                tbResultXML.Text = "btnApplyTemplate_Click Error: " 
                                    + Environment.NewLine 
                                    + ex.Message + Environment.NewLine 
                                    + ex.StackTrace;
                log.Error(ex);
            }
        }

        /// <summary>
        /// Value and text are both the company name, which btnApplyTemplate_Click passes to
        /// XSLTExtensionLoader.
        /// </summary>
        private void LoadCompanyDropDownList()
        {
            foreach (CompanyConnectionInfo compInfo in B1EnablerConfigManager.EnablerConfig.CompanyList)
            {
                ddlCompany.Items.Add(new ListItem(compInfo.Name, compInfo.Name));
            }
        }

        /// <summary>
        /// The caption doubles as the toggle state: "expand" grows the box to 250 px and changes
        /// the caption to "collapse"; any other caption shrinks it to 20 px. The next two handlers
        /// do the same for the stylesheet and result boxes.
        /// </summary>
        protected void lbShowHideInputXML_Click(object sender, EventArgs e)
        {
            LinkButton link = sender as LinkButton;

            if (link.Text.Equals("expand"))
            {
                link.Text = "collapse";
                tbInputXML.Height = Unit.Pixel(250);
            }
            else
            {
                link.Text = "expand";
                tbInputXML.Height = Unit.Pixel(20);
            }
        }

        protected void lbShowHideXSLT_Click(object sender, EventArgs e)
        {
            LinkButton link = sender as LinkButton;

            if (link.Text.Equals("expand"))
            {
                link.Text = "collapse";
                tbXSLT.Height = Unit.Pixel(250);
            }
            else
            {
                link.Text = "expand";
                tbXSLT.Height = Unit.Pixel(20);
            }
        }

        protected void lbShowHideResults_Click(object sender, EventArgs e)
        {
            LinkButton link = sender as LinkButton;

            if (link.Text.Equals("expand"))
            {
                link.Text = "collapse";
                tbResultXML.Height = Unit.Pixel(250);
            }
            else
            {
                link.Text = "expand";
                tbResultXML.Height = Unit.Pixel(20);
            }
        }

        /// <summary>
        /// Same caption-as-state pattern, showing or hiding the help panel.
        /// </summary>
        protected void lbHelp_Click(object sender, EventArgs e)
        {
            LinkButton link = sender as LinkButton;

            if (link.Text.Equals("show help"))
            {
                link.Text = "hide help";
                pnlHelp.Visible = true;
            }
            else
            {
                link.Text = "show help";
                pnlHelp.Visible = false;
            }
        }
    }
}
