namespace QueryPortalTool
{
    using System;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using QueryPortalTool.content;
    using Resources;
    using welnoTra.BLL.Objects;
    using Portals.Shared.Email;

    /// <summary>
    /// The sales quote details class
    /// </summary>
    /// <seealso cref="BasePage" />
    public class SalesQuoteDetails : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected System.Web.UI.WebControls.Literal ltlSalesQuoteDetailsHeader;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Literal Literal2;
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
            // Registered on every request so the email control refers to the quote currently
            // displayed.
            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);

            // DI API | sbo object handling
            string docNum = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum") as string;
            var objectType = string.Empty;

            // Drafts share the quote label here, so a draft opened on this page is labelled as a
            // sales quote.
            if (Request["b1datauri"].Contains("oQuotations") || Request["b1datauri"].Contains("oDrafts"))
            {
                objectType = AppStrings.BreadcrumbSalesQuoteDetails;
            }
            else
            {
                objectType = AppStrings.LblVPSalesOrderDetailsHeader;
            }
            
            // The DocNum may be null when the payload lacks it; it is passed on unchanged.
            this.BreadcrumbAddDocViewerDetails("SalesQuoteDetails", objectType, false, docNum);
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
                string resource = QueryPortalTool.BasePage.GetCurrentResource(this.Request.PhysicalApplicationPath);
                Currency currency = Global.QueryPortalConfig.SystemCurrency;

                // A missing b1datauri value throws here, before any transform arguments are built.
                var isDraft = Request["b1datauri"].Contains("oDrafts");

                XsltArgumentList arguments = new XsltArgumentList();
                arguments.AddParam("localeResx", string.Empty, resource);
                arguments.AddParam("currencyFormat", string.Empty, currency.CurrencySymbol + AppStrings.CurrencyFormat);

                // AvaTax and draft parameters are added after the extensions, all before the list
                // reaches the control.
                this.LoadExtension(arguments);

                arguments.AddParam("avaTaxEnabled", string.Empty, Global.OrderPadConfig.AvaTax.Enabled);
                // The tax code is passed as configured, or as an empty string when it is null.
                arguments.AddParam("avaTaxTaxCode", string.Empty, Global.OrderPadConfig.AvaTax.TaxCode ?? string.Empty);

                // Tells the stylesheet whether the document comes from the drafts object.
                arguments.AddParam("isDraft", string.Empty, isDraft);

                this.order.TransformArgumentList = arguments;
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
