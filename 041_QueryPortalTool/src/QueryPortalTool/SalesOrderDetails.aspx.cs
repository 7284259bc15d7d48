/*
 * Shows a sales order or draft through the order XML control and sends quotations to the sales
 * quote page instead. On the first request, Load checks b1datauri. A quotation is redirected with
 * the same b1datauri and tabId; anything else gets XSLT arguments for locale, currency,
 * extensions, tax settings and the draft flag. PreRender registers the document for emailing and
 * adds a breadcrumb entry named by the document type and number.
 */
namespace QueryPortalTool
{
    using QueryPortalTool.content;
    using Resources;
    using System;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using welnoTra.BLL.Objects;
    using Portals.Shared.Email;

    /// <summary>
    /// The sales order details class
    /// </summary>
    /// <seealso cref="BasePage" />
    public class SalesOrderDetails : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected B1ClientEnabler.Core.UI.B1Xml order;
        protected B1ClientEnabler.Core.UI.B1SecurityPanel spAddToOrder;
        protected DocViewerButtons orderButtons;
        protected Portal.Shared.Controls.EmailDocument emailDocument;

        /// <summary>
        /// Raises the PreRender event.
        /// Pass the required data to client side
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);

            // DI API | sbo object handling
            string docNum = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum") as string;
            var objectType = string.Empty;

            // Orders and drafts share the sales order title; other object types get the generic
            // header label.
            if (Request["b1datauri"].Contains("oOrders") || Request["b1datauri"].Contains("oDrafts")) 
            {
                objectType = AppStrings.BreadcrumbSalesOrderDetails;
            }
            else
            {
                objectType = AppStrings.LblVPSalesOrderDetailsHeader;
            }

            this.BreadcrumbAddDocViewerDetails("SalesOrderDetails", objectType, false, docNum);
        }

        #region Events


        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                string data = Request["b1datauri"];
                string tabIndex = Request["tabId"];

                // isDraft is computed separately and reaches the transform only on the
                // non-quotation path.
                bool isSalesQuote = data.Contains("oQuotations");
                var isDraft = data.Contains("oDrafts");

                // Response.Redirect with one argument ends the response, so none of the argument
                // setup below runs for quotations.
                if (isSalesQuote)
                {
                    // redirect to SalesQuoteDetails
                    Response.Redirect("SalesQuoteDetails.aspx?b1datauri=" + data + "&tabId=" + tabIndex);
                }
                else
                {
                    string resource = QueryPortalTool.BasePage.GetCurrentResource(this.Request.PhysicalApplicationPath);
                    Currency currency = Global.QueryPortalConfig.SystemCurrency;

                    XsltArgumentList arguments = new XsltArgumentList();
                    arguments.AddParam("localeResx", string.Empty, resource);
                    arguments.AddParam("currencyFormat", string.Empty, currency.CurrencySymbol + AppStrings.CurrencyFormat);

                    // Extensions are loaded before the tax and draft parameters; XsltArgumentList
                    // throws on a repeated name and namespace, so none of these names may also
                    // come from LoadExtension.
                    this.LoadExtension(arguments);

                    arguments.AddParam("avaTaxEnabled", string.Empty, Global.OrderPadConfig.AvaTax.Enabled);
                    // A null TaxCode falls back to the fixed default name given here, while an
                    // empty string is passed through unchanged.
                    arguments.AddParam("avaTaxTaxCode", string.Empty, Global.OrderPadConfig.AvaTax.TaxCode ?? "Avatax");

                    // isDraft is passed as a .NET boolean, which the stylesheet receives as an
                    // XPath boolean.
                    arguments.AddParam("isDraft", string.Empty, isDraft);


                    this.order.TransformArgumentList = arguments;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the web root.
        /// </summary>
        /// <value>The web root.</value>
        public string WebRoot
        {
            get
            {
                // Empty at the site root and the application's virtual path otherwise, so it can
                // prefix root-relative URLs without doubling the slash.
                return Request.ApplicationPath == "/" ? string.Empty : Request.ApplicationPath;
            }
        }

        /// <summary>
        /// Gets the order.
        /// </summary>
        /// <value>The order.</value>
        public B1ClientEnabler.Core.UI.B1Xml Order { get => order; }
    }
}
