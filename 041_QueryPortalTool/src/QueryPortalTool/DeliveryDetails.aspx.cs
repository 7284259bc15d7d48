/*
 * Renders a delivery document through the order XML control and feeds its key values to page
 * script. On the first request, Load builds the XSLT arguments (locale resource, currency format
 * and any extension parameters) and hands them to the control. It shows the email entry only when
 * SMTP is enabled for the portal. On every request, PreRender copies card code, entry, number,
 * object type and owner from the payload into hidden fields. It then registers the document with
 * the email session manager and adds a breadcrumb entry titled by the document type.
 */
namespace QueryPortalTool
{
    using Resources;
    using System;
    using System.Xml.Xsl;
    using welnoTra.BLL.Objects;
    using Portals.Shared.Email;

    /// <summary>
    /// The delivery details class
    /// </summary>
    /// <seealso cref="BasePage" />
    public class DeliveryDetails : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Literal Literal16;
        protected B1ClientEnabler.Core.UI.B1SecurityPanel deliverySigNav;
        protected System.Web.UI.WebControls.Literal Literal5;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected System.Web.UI.WebControls.Literal Literal14;
        protected B1ClientEnabler.Core.UI.B1Xml order;
        protected B1ClientEnabler.Core.UI.B1SecurityPanel deliverySig;
        protected System.Web.UI.WebControls.Literal Literal6;
        protected System.Web.UI.WebControls.Literal Literal7;
        protected System.Web.UI.WebControls.Literal Literal8;
        protected System.Web.UI.WebControls.Literal Literal9;
        protected System.Web.UI.WebControls.Literal Literal10;
        protected System.Web.UI.WebControls.Literal Literal11;
        protected System.Web.UI.WebControls.Literal Literal12;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected System.Web.UI.WebControls.Literal Literal13;
        protected System.Web.UI.WebControls.Literal Literal3;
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
            // These run on postbacks too, so the hidden fields follow the payload the order
            // control holds at PreRender.
            this.hdnCardCode.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/CardCode");
            this.hdnDocEntry.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocEntry");
            this.hdnDocNum.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum");
            this.hdnDocType.Value = this.order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");
            this.hdnDocOwner.Value = this.order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocumentsOwner");

            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);

            // DI API | sbo object handling
            var objectType = string.Empty;

            // A b1datauri containing oDeliveryNotes gets the delivery title, and any other value
            // falls back to the sales order details header; the value must be present, since
            // Contains is called on it directly.
            if (Request["b1datauri"].Contains("oDeliveryNotes"))
            {
                objectType = AppStrings.BreadcrumbDeliveryDetails;
            }
            else
            {
                objectType = AppStrings.LblVPSalesOrderDetailsHeader;
            }

            // The document number comes from the hidden field set above, so the breadcrumb matches
            // what the client receives.
            this.BreadcrumbAddDocViewerDetails("DeliveryDetails", objectType, false, hdnDocNum.Value);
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
                // The currency symbol is joined directly to the configured format string with no
                // separator, and SystemCurrency must be set in the portal configuration.
                arguments.AddParam("currencyFormat", string.Empty, currency.CurrencySymbol + AppStrings.CurrencyFormat);

                // Extension parameters are added after localeResx and currencyFormat;
                // XsltArgumentList rejects a second parameter with the same name and namespace, so
                // extensions must use other names.
                this.LoadExtension(arguments);

                this.order.TransformArgumentList = arguments;

                // Visibility is set explicitly in both branches, and only on the first request.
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
                // Returns an empty string for an application at the site root and the virtual path
                // otherwise, so prefixing it to a path that starts with a slash never doubles the
                // slash.
                return Request.ApplicationPath == "/" ? string.Empty : Request.ApplicationPath;
            }
        }
    }
}
