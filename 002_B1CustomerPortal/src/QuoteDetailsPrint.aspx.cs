/*
 * Renders a printable quotation through the B1Xml control quote. On the first request, Page_Load
 * looks up the quotation whose entry is in Session["RelatedDocEntry"]. It sets showUOM from that
 * data, sets showPrice from the B2B license, role and session, and assigns the resulting argument
 * list to quote. Page_PreRender, which runs after Page_Load, adds the branch name to the same
 * list; this method does not call DataBind.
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
    public partial class QuoteDetailsPrint : BasePage
    {
        /// <summary>
        /// Compared with CurrentUser.Roles using default string equality, so the case must match
        /// exactly.
        /// </summary>
        public const string B2B_ROLE = "B2B";
        protected System.Web.UI.WebControls.Literal ltlHeader;
        protected System.Web.UI.WebControls.Literal Literal2;

        protected B1ClientEnabler.Core.UI.B1Xml quote;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            string branchId = quote.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            // Adds to the argument list that Page_Load set on quote.
            quote.TransformArgumentList.AddParam("branchName", "", branchName);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                ClientUOW cUOW = null;
                string showUOM = "false";
                string showPrice = "true";
                string docEntry = string.Empty;

                //This code "string currentResource" has been added to get if the current user language.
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
                // If the session key is absent, docEntry is empty and the path is
                // "/object/display/oQuotations/.aspx".
                B1Data quoteData = cUOW.GetB1Data("/object/display/oQuotations/" + docEntry + ".aspx", false);
                // showUOM changes from "false" to "true" only when IsShowUoM accepts the quotation
                // data.
                if (IsShowUoM(quoteData))
                {
                    showUOM = "true";
                }
                System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
                xslArg.AddParam("localeResx", "", currentResource);
                xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xslArg.AddParam("isForeignCurrency", "", IsUsingForeignCurrency);

                xslArg.AddParam("showUOM", "", showUOM);
                // For a licensed B2B user, a session value such as "FALSE" becomes "false";
                // without a session value, or for other users, "true" stays.
                if (Global.HasB2BLicense && System.Linq.Enumerable.Contains(CurrentUser.Roles, B2B_ROLE))
                {
                    if (this.Session["showPrice"] != null)
                    {
                        showPrice = this.Session["showPrice"].ToString().ToLower();
                    }                    
                }
                xslArg.AddParam("showPrice", "", showPrice);

                LoadExtension(xslArg);
                this.quote.TransformArgumentList = xslArg;
            }
        }
    }
}
