/*
 * Printable payment page. On the first request, Page_Load builds XSLT parameters for the locale
 * resource, currency code and foreign-currency flag and assigns them to order. Page_PreRender then
 * adds the branch name and binds order, so the transform receives all four parameters.
 */
using System;
using System.Web.UI;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using System.Security.Policy;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal
{
    public partial class PaymentDetailsPrint : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlHeader;
        protected System.Web.UI.WebControls.Literal Literal2;

        protected B1ClientEnabler.Core.UI.B1Xml order;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            // The branch id is read from the Documents row path of the payload.
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            order.TransformArgumentList.AddParam("branchName", "", branchName);
            // Bound after the branch parameter is added so the transform includes it.
            this.order.DataBind();
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                //This code "string currentResource" has been added to get if the current user language.
                string currentResource = GetCurrentResource(Request.PhysicalApplicationPath);
                // True only when the configured currency type for the user's business-partner
                // currency is Foreign; it is passed as a boolean XSLT parameter.
                bool IsUsingForeignCurrency = Global.CustomerPortalConfig.GetUserCurrencyType(CurrentUser.B1BusinessPartnerCurrency) == BPCurrencyType.Foreign;
                System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
                xslArg.AddParam("localeResx", "", currentResource);
                xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xslArg.AddParam("isForeignCurrency", "", IsUsingForeignCurrency);
                LoadExtension(xslArg);
                this.order.TransformArgumentList = xslArg;
            }
        }
    }
}
