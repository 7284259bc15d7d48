/*
 * Code-behind for a return document viewer whose B1Xml control renders the document through XSLT.
 * On first load, Page_Load puts the locale resource, currency code, a foreign-currency flag, a
 * unit-of-measure flag and a price flag into an XsltArgumentList. It hands that list to the
 * control and sets the print link and the email item's visibility. Page_PreRender runs afterwards
 * in the page lifecycle and adds the branch name to that same list. It also copies card code,
 * entry, number and object type from the payload into hidden fields, then registers the document
 * for emailing and adds the breadcrumb.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Xsl;
using Portal.Shared;
using Portals.Shared.Email;

using welnoTra.BLL.Objects;

using B1ClientEnabler;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using B1ClientEnabler.Core.Data;

namespace B1CustomerPortal
{
    /// <summary>
    /// Represents the returns details page on ASPX detaching the design from the code behind file
    /// </summary>
    public class ReturnDetails : BasePage
    {
        /// <summary>
        /// Role name looked up in the current user's roles to decide whether the session's price
        /// setting overrides the default.
        /// </summary>
        public const string B2B_ROLE = "B2B";

        protected Literal ltlTitle;
        protected B1Validator B1Validator1;
        protected HyperLink print;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl liEmailDocViewer;
        protected HyperLink hlEmailDocument;
        protected Literal ltlTitleHeader;
        protected B1Xml order;

        protected Portal.Shared.Controls.EmailDocument emailDocument;
        protected HiddenField hdnCardCode;
        protected HiddenField hdnDocEntry;
        protected HiddenField hdnDocNum;
        protected HiddenField hdnDocType;

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Set branch name using BPL_IDAssigntedToInvoice B1 Property
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            string branchName = GetBranchName(branchId);
            // Adds to the argument list assigned in Page_Load, so the branch name reaches the
            // transform together with the other parameters.
            order.TransformArgumentList.AddParam("branchName", "", branchName);

            hdnCardCode.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/CardCode");
            hdnDocEntry.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocEntry");
            hdnDocNum.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum");
            hdnDocType.Value = order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");

            // Add document to EmailDocument
            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);
            
            // Add breadcrumb control
            BreadcrumbAddDocViewerDetails("ReturnDetails", Resources.AppStrings.BreadcrumbReturnDetails, false, hdnDocNum.Value);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack == false)
            {
                ClientUOW uow = null;
                // Kept as strings because they go straight to the transform as parameter values;
                // by default prices show and units of measure are hidden.
                string isShowUoM = "false";
                string showPrice = "true";
                string relatedDocEntry = string.Empty;

                if (B1ClientRegistry.UOWManager != null)
                {
                    uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
                }

                string currentResource = GetCurrentResource(this.Request.PhysicalApplicationPath);

                bool isForeignCurrency = Global.CustomerPortalConfig.GetUserCurrencyType(CurrentUser.B1BusinessPartnerCurrency)
                                             == BPCurrencyType.Foreign;


                ExtractB1DocEntry();

                // This session entry selects which return's data is fetched below; when it is
                // absent the key stays empty.
                if (Session["RelatedDocEntry"] != null)
                {
                    relatedDocEntry = Session["RelatedDocEntry"].ToString();
                }

                // The fetched return data is used here only to decide whether units of measure are
                // shown.
                var b1Data = uow.GetB1Data("/object/display/oReturns/" + relatedDocEntry + ".aspx", false);

                if (IsShowUoM(b1Data))
                {
                    isShowUoM = "true";
                }

                var xsltArgs = new XsltArgumentList();
                xsltArgs.AddParam("localeResx", "", currentResource);
                xsltArgs.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xsltArgs.AddParam("isForeignCurrency", "", isForeignCurrency);
                xsltArgs.AddParam("showUOM", "", isShowUoM);

                // The session value applies only when a B2B license exists, the user has the B2B
                // role and the value is set; lower-casing turns e.g. "True" into "true", the same
                // form as the default.
                if (Global.HasB2BLicense && CurrentUser.Roles.Contains(B2B_ROLE) && Session["showPrice"] != null)
                {
                    showPrice = Session["showPrice"].ToString().ToLower();
                }
                xsltArgs.AddParam("showPrice", "", showPrice);

                LoadExtension(xsltArgs);
                order.TransformArgumentList = xsltArgs;

                // Passes the current query string through unchanged so the print view opens the
                // same document.
                print.NavigateUrl = "~/docviewers/ReturnDetailsPrint.aspx?" + this.Request.QueryString;
                // The email item is shown only when the portal's SMTP configuration reports itself
                // enabled.
                if (Portals.Shared.Email.EmailUtility.GetPortalSMTPConfig(Global.CustomerPortalConfig).IsSMTPEnabled() == true)
                {
                    this.liEmailDocViewer.Visible = true;
                }
                else
                {
                    this.liEmailDocViewer.Visible = false;
                }
            }
        }
    }
}
