/*
 * Shows an invoice through the order XML control and exposes its identifying values to client
 * script. On the first request only, Load prepares the XSLT arguments and toggles the email entry
 * on the SMTP setting. On every request, PreRender fills the hidden fields from the payload,
 * registers the document for emailing and adds the breadcrumb entry.
 */
namespace QueryPortalTool
{
    using Resources;
    using System;
    using System.Linq;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using welnoTra.BLL.Objects;
    using Portals.Shared.Email;

    /// <summary>
    /// The invoice details class
    /// </summary>
    /// <seealso cref="BasePage" />
    public class InvoiceDetails : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected B1ClientEnabler.Core.UI.B1Xml order;
        protected System.Web.UI.WebControls.Literal Literal15;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liEmailDocViewer;
        protected System.Web.UI.WebControls.HyperLink hlEmailDocument;
        protected Portal.Shared.Controls.EmailDocument emailDocument;
        protected System.Web.UI.WebControls.HiddenField hdnCardCode;
        protected System.Web.UI.WebControls.HiddenField hdnDocEntry;
        protected System.Web.UI.WebControls.HiddenField hdnDocNum;
        protected System.Web.UI.WebControls.HiddenField hdnDocType;
        protected System.Web.UI.WebControls.HiddenField hdnDocOwner;

        /// <summary>
        /// Raises the PreRender event.
        /// Pass the required data to client side
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Values come from the Documents row of the payload, except the object type, which is
            // read from AdmInfo/Object.
            this.hdnCardCode.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/CardCode");
            this.hdnDocEntry.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocEntry");
            this.hdnDocNum.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum");
            this.hdnDocType.Value = this.order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");
            this.hdnDocOwner.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocumentsOwner");

            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);

            // DI API | sbo object handling
            var objectType = string.Empty;

            // Only a b1datauri containing oInvoices gets the invoice title; a URI naming
            // oDeliveryNotes, for example, shows the sales order details header instead.
            if (Request["b1datauri"].Contains("oInvoices"))
            {
                objectType = AppStrings.BreadcrumbInvoiceDetails;
            }
            else
            {
                objectType = AppStrings.LblVPSalesOrderDetailsHeader;
            }

            this.BreadcrumbAddDocViewerDetails("InvoiceDetails", objectType, false, hdnDocNum.Value);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                string resource = QueryPortalTool.BasePage.GetCurrentResource(this.Request.PhysicalApplicationPath);
                Currency currency = Global.QueryPortalConfig.SystemCurrency;

                XsltArgumentList arguments = new XsltArgumentList();
                arguments.AddParam("localeResx", string.Empty, resource);
                // The format argument is the system currency symbol followed immediately by
                // AppStrings.CurrencyFormat, so SystemCurrency has to be configured.
                arguments.AddParam("currencyFormat", string.Empty, currency.CurrencySymbol + AppStrings.CurrencyFormat);

                // Extension parameters join the same argument list before it is assigned, so the
                // transform sees them together with the two above.
                this.LoadExtension(arguments);
                this.order.TransformArgumentList = arguments;

                // The email entry is hidden whenever the portal SMTP configuration is not enabled.
                if (Portals.Shared.Email.EmailUtility.GetPortalSMTPConfig(Global.QueryPortalConfig).IsSMTPEnabled())
                {
                    this.liEmailDocViewer.Visible = true;
                }
                else
                {
                    this.liEmailDocViewer.Visible = false;
                }
            }
        }

        /// <summary>
        /// Gets the web root.
        /// </summary>
        /// <value>The web root.</value>
        public string WebRoot
        {
            get
            {
                // An application at / yields an empty string and one at /portal yields /portal, so
                // WebRoot + "/x" gives /x or /portal/x.
                return Request.ApplicationPath == "/" ? string.Empty : Request.ApplicationPath;
            }
        }
    }
}
