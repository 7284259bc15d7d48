/*
 * Renders a printable return document through the B1Xml control order. On the first request,
 * Page_Load fetches the return whose entry is in Session["RelatedDocEntry"]. It derives the
 * showUOM and showPrice flags and stores the XSLT argument list on order. Page_PreRender runs
 * after Page_Load; it adds the branch name to that list and then binds order, so the transform
 * gets all parameters.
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
    public partial class ReturnDetailsPrint : BasePage
    {
        /// <summary>
        /// Matched against CurrentUser.Roles with default, case-sensitive string equality.
        /// </summary>
        public const string B2B_ROLE = "B2B";
        protected System.Web.UI.WebControls.Literal ltlHeader;

        protected System.Web.UI.WebControls.Literal Literal2;

        protected B1ClientEnabler.Core.UI.B1Xml order;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            // Depends on the argument list that Page_Load assigned to order.
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            order.TransformArgumentList.AddParam("branchName", "", branchName);
            // Binding comes after AddParam so the transform sees branchName.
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
                // Called before the session entry is read below.
                ExtractB1DocEntry();
                if (Session["RelatedDocEntry"] != null)
                {
                    docEntry = Session["RelatedDocEntry"].ToString();
                }

                // If the session key is missing, docEntry is empty and the path is
                // "/object/display/oReturns/.aspx".
                B1Data orderData = cUOW.GetB1Data("/object/display/oReturns/" + docEntry + ".aspx", false);
                if (IsShowUoM(orderData))
                {
                    showUOM = "true";
                }


                System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
                
                xslArg.AddParam("localeResx", "", currentResource);
                xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xslArg.AddParam("isForeignCurrency", "", IsUsingForeignCurrency);

                xslArg.AddParam("showUOM", "", showUOM);
                // Prices are hidden only for a licensed B2B user whose session holds a value such
                // as "False", which ToLower turns into "false"; otherwise "true" stays.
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
