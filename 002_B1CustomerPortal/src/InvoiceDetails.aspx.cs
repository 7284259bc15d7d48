/*
 * Displays one invoice by passing an XSLT argument list to the order B1Xml control. On the first
 * request, Page_Load builds that list from the locale, currency, unit-of-measure and price
 * settings, and sets the print link and the email menu item. Page_PreRender runs later in the
 * ASP.NET lifecycle. It adds the branch name to the same list, rebinds the control and copies
 * document fields from the payload into hidden fields, so it relies on TransformArgumentList
 * having been set.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using Portals.Shared.Email;
using Resources;
using welnoTra.BLL;
using System.Xml.Xsl;
using Portal.Shared.Controls;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal
{
    public partial class InvoiceDetails : BasePage
    {
        /// <summary>
        /// Role a user must hold, together with a B2B license, before the session price-visibility
        /// value replaces the default.
        /// </summary>
        public const string B2B_ROLE = "B2B";

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // get customized branch name by ID
            var branchId = order.GetXPathValueFromPayload(@"BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            var branchName = GetBranchName(branchId);
            // Added before the DataBind call below so the transform receives branchName; the empty
            // string is the parameter's namespace URI.
            this.order.TransformArgumentList.AddParam("branchName", "", branchName);

            // rebind xml
            order.DataBind();

            hdnCardCode.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/CardCode");
            hdnDocEntry.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocEntry");
            hdnDocNum.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum");
            // The object code comes from AdmInfo rather than from the Documents row used by the
            // three fields above.
            hdnDocType.Value = order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");

            DocumentEmailSessionManager.AddSessionDocument(this.order, emailDocument);

            string breadcrumbLableKey = String.Empty;
            // The invoice label is used only when the data URI contains oInvoices; any other URI
            // falls back to the generic document header.
            if (Request["b1datauri"].Contains("oInvoices"))
            {
                breadcrumbLableKey = AppStrings.BreadcrumbInvoiceDetails;
            }
            else breadcrumbLableKey = AppStrings.LblDocumentDetailsHeader;

            // set breadcrumb for Docviewer
            base.BreadcrumbAddDocViewerDetails("InvoiceDetails", breadcrumbLableKey, false , hdnDocNum.Value);

            hdnContext.Value = "invoice";

            string[] attachmentDocTypes = Global.CustomerPortalConfig.AttachmentDocTypes;
            // The null check guards the Any call; the match is exact and case-sensitive, so only
            // an entry spelled Invoices enables attachments, stored as True or False.
            bool isAttachmentEnabled = attachmentDocTypes != null && attachmentDocTypes.Length > 0
                && attachmentDocTypes.Any(s => s.Equals("Invoices"));
            hdnIsAttachmentEnabled.Value = isAttachmentEnabled.ToString();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                ClientUOW uow = null;
                string isShowUoM = "false";
                string showPrice = "true";
                string docEntry = String.Empty;

                if (B1ClientEnabler.Core.B1ClientRegistry.UOWManager != null)
                {
                    uow = B1ClientEnabler.Core.B1ClientRegistry.UOWManager.GetCurrentUOW();
                }
                string localeResx = BasePage.GetCurrentResource(Request.PhysicalApplicationPath);
                bool isForeignCurreny = Global.CustomerPortalConfig.GetUserCurrencyType(this.CurrentUser.B1BusinessPartnerCurrency) == BPCurrencyType.Foreign;

                // Runs before the session read; with no RelatedDocEntry stored, docEntry stays
                // empty and the request URI becomes /object/display/oInvoices/.aspx.
                ExtractB1DocEntry();
                if (Session["RelatedDocEntry"] != null)
                {
                    docEntry = Session["RelatedDocEntry"].ToString();
                }
                var data = uow.GetB1Data("/object/display/oInvoices/" + docEntry + ".aspx");
                // The unit-of-measure flag reaches the stylesheet as the string true or false,
                // while isForeignCurrency below is passed as a bool.
                if (IsShowUoM(data))
                {
                    isShowUoM = "true";
                }

                // set the xslt variables
                XsltArgumentList xslt = new XsltArgumentList();
                xslt.AddParam("localeResx", "", localeResx);
                xslt.AddParam("currencyCode", "", UserCurrency.IsoCode);
                xslt.AddParam("isForeignCurrency", "", isForeignCurreny);
                xslt.AddParam("showUOM", "", isShowUoM);

                if (Global.HasB2BLicense && this.CurrentUser.Roles.Contains(B2B_ROLE))
                {
                    // Only licensed B2B users can replace the default true; lowercasing turns a
                    // stored True into true.
                    if (Session["showPrice"] != null) showPrice = Session["showPrice"].ToString().ToLower();
                }
                xslt.AddParam("showPrice", "", showPrice);

                LoadExtension(xslt);

                // Forwards this request's full query string, including b1datauri, to the print
                // page.
                print.NavigateUrl = "~/docviewers/InvoiceDetailsPrint.aspx?" + Request.QueryString.ToString();

                // assign
                this.order.TransformArgumentList = xslt;
                
                // The email menu item is shown only when the portal SMTP configuration reports
                // SMTP as enabled.
                if (EmailUtility.GetPortalSMTPConfig(Global.CustomerPortalConfig).IsSMTPEnabled())
                {
                    liEmailDocViewer.Visible = true;
                }
                else
                {
                    liEmailDocViewer.Visible = false;
                }

                
            }
        }
    }
}
