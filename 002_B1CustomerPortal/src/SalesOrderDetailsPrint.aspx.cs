/*
 * Renders a printable sales order through the B1Xml control order. On the first request, Page_Load
 * fetches the order whose entry is in Session["RelatedDocEntry"]. It sets showUOM from that data
 * and showPrice from the B2B license, role and session, then assigns the XSLT argument list to
 * order. Page_PreRender follows Page_Load; it adds the branch name to that list and binds order,
 * so the transform receives every parameter.
 */
using System;
using System.Web.UI;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using System.Linq;
using welnoTra.BLL.Objects;


namespace B1CustomerPortal
{
    public partial class SalesOrderDetailsPrint : BasePage
    {
        /// <summary>
        /// Compared with CurrentUser.Roles by default string equality, so the case must match.
        /// </summary>
        public const string B2B_ROLE = "B2B";
        protected System.Web.UI.WebControls.Literal ltlHeader;

        protected System.Web.UI.WebControls.Literal Literal2;

        protected B1ClientEnabler.Core.UI.B1Xml order;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            // Works on the argument list that Page_Load assigned to order.
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            order.TransformArgumentList.AddParam("branchName", "", branchName);
            // Bound last so that branchName is included in the transform.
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

                string currentResource = GetCurrentResource(Request.PhysicalApplicationPath);

                bool IsUsingForeignCurrency = Global.CustomerPortalConfig.GetUserCurrencyType(CurrentUser.B1BusinessPartnerCurrency) == BPCurrencyType.Foreign;
                // Called before Session["RelatedDocEntry"] is read below.
                ExtractB1DocEntry();

                if (B1ClientRegistry.UOWManager != null)
                {
                    cUOW = B1ClientRegistry.UOWManager.GetCurrentUOW();
                }
                if (Session["RelatedDocEntry"] != null)
                {
                    docEntry = Session["RelatedDocEntry"].ToString();
                }
                // With no session entry, docEntry is empty and the path becomes
                // "/object/display/oOrders/.aspx".
                B1Data orderData = cUOW.GetB1Data("/object/display/oOrders/" + docEntry + ".aspx", false);
                if (IsShowUoM(orderData))
                {
                    showUOM = "true";
                }
                            
                //Sales Order printable version should show the InvQty and UgpQty header columns
                System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
                xslArg.AddParam("localeResx", "", currentResource);
                xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xslArg.AddParam("isForeignCurrency", "", IsUsingForeignCurrency);

                xslArg.AddParam("showUOM", "", showUOM);
                // For a licensed B2B user, a session value such as "False" becomes "false"; in
                // every other case showPrice stays "true".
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
