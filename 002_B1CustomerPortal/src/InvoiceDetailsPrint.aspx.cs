/*
 * Renders a printable invoice by passing parameters to the XSLT transform of the B1Xml control
 * order. On the first request only, Page_Load reads the invoice whose entry is in
 * Session["RelatedDocEntry"]. It decides whether units of measure and prices are shown and stores
 * the argument list on order. Page_PreRender runs after Page_Load in the ASP.NET page cycle; it
 * adds the branch name to that same list and then binds order, so the transform receives every
 * parameter.
 */
using System;
using System.Web.UI;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using System.Security.Policy;
using System.Linq;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal
{
    public partial class InvoiceDetailsPrint : BasePage
    {
        /// <summary>
        /// Checked against CurrentUser.Roles with Enumerable.Contains, which uses default string
        /// equality, so "b2b" would not match.
        /// </summary>
        public const string B2B_ROLE = "B2B";
        protected System.Web.UI.WebControls.Literal ltlHeader;
        protected System.Web.UI.WebControls.Literal Literal2;

        protected B1ClientEnabler.Core.UI.B1Xml order;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            // The AddParam call below works on the argument list that Page_Load assigned to order.
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            order.TransformArgumentList.AddParam("branchName", "", branchName);
            // Binding comes last so that branchName is already in the list when the transform
            // runs.
            this.order.DataBind();
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                ClientUOW cUOW = null;
                string showUOM = "false";
                string showPrice = "true";

                string docEntry = string.Empty;

                if (B1ClientRegistry.UOWManager != null)
                {
                    cUOW = B1ClientRegistry.UOWManager.GetCurrentUOW();
                }

                //This code "string currentResource" has been added to get if the current user language.
                string currentResource = GetCurrentResource(Request.PhysicalApplicationPath);

                bool IsUsingForeignCurrency = Global.CustomerPortalConfig.GetUserCurrencyType(CurrentUser.B1BusinessPartnerCurrency) == BPCurrencyType.Foreign;

                // Called before Session["RelatedDocEntry"] is read below.
                ExtractB1DocEntry();
                if (Session["RelatedDocEntry"] != null)
                {
                    docEntry = Session["RelatedDocEntry"].ToString();
                }

                // If the session key is absent, docEntry stays empty and the path becomes
                // "/object/display/oInvoices/.aspx".
                B1Data orderData = cUOW.GetB1Data("/object/display/oInvoices/" + docEntry + ".aspx", false);
                if (IsShowUoM(orderData))
                {
                    showUOM = "true";
                }

                System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();

                xslArg.AddParam("localeResx", "", currentResource);
                xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xslArg.AddParam("isForeignCurrency", "", IsUsingForeignCurrency);

                xslArg.AddParam("showUOM", "", showUOM);
                // showPrice stays "true" unless the portal has a B2B license, the user holds the
                // B2B role and the session has a value; for example, Session["showPrice"] =
                // "False" gives "false" after ToLower.
                if (Global.HasB2BLicense && System.Linq.Enumerable.Contains(CurrentUser.Roles, B2B_ROLE))
                {
                    if (this.Session["showPrice"] != null)
                    {
                        showPrice = this.Session["showPrice"].ToString().ToLower();
                    }
                    
                }
                xslArg.AddParam("showPrice", "", showPrice);

                LoadExtension(xslArg);

                this.order.TransformArgumentList = xslArg;
            }
        }
    }
}
