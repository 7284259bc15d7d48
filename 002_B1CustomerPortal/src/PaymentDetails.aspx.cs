/*
 * Shows an incoming payment on screen. On every request, including postbacks, Page_Load builds the
 * XSLT argument list for the B1Xml control order. It also points the print link at the printable
 * page with the same query string and shows the email option only when SMTP is enabled.
 * Page_PreRender runs later: it adds the branch name to that list and copies payment identifiers
 * from the payload into hidden fields that are rendered to the browser. It then registers the
 * document for emailing, sets the breadcrumb, and records whether attachments are enabled for
 * payments.
 */
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using B1CustomerPortal.controls;
using Portals.Shared;
using Portals.Shared.Email;
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal
{
    public partial class PaymentDetails : BasePage
    {
        protected System.Web.UI.WebControls.Literal ltlTitle;
        protected B1Validator B1Validator1;
        protected Literal ltlHeader;
        protected HyperLink print;
        protected HtmlGenericControl liEmailDocViewer;
        protected HyperLink hlEmailDocument;
        protected Literal ltlTitleHeader;
        protected Literal Literal4;

        protected B1Xml order;

        protected RelatedDocuments gridDocuments;

        protected Portal.Shared.Controls.EmailDocument emailDocument;

        protected HiddenField hdnCardCode;
        protected HiddenField hdnDocEntry;
        protected HiddenField hdnDocNum;
        protected HiddenField hdnDocType;
        protected HiddenField hdnContext;
        protected HiddenField hdnIsAttachmentEnabled;

        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            // Reads from the payload loaded into order; the AddParam below relies on the list that
            // Page_Load assigned.
            string branchId = order.GetXPathValueFromPayload("BOM/BO/Payments/row/BPLID");
            string branchName = GetBranchName(branchId);
            order.TransformArgumentList.AddParam("branchName", "", branchName);

            hdnCardCode.Value = order.GetXPathValueFromPayload("/BOM/BO/Payments/row/CardCode");
            hdnDocEntry.Value = order.GetXPathValueFromPayload("/BOM/BO/Payments/row/DocEntry");
            hdnDocNum.Value = order.GetXPathValueFromPayload("/BOM/BO/Payments/row/DocNum");
            // The document type comes from AdmInfo/Object, not from the Payments row.
            hdnDocType.Value = order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");

            DocumentEmailSessionManager.AddSessionDocument(order, emailDocument);

            //Breadcrumb for setting Document Headers Dynamically
            string bcHeader = string.Empty;
            // Any data URI containing "oIncomingPayments" gets the payment breadcrumb title; every
            // other URI gets the generic document-details header.
            if (Request["b1datauri"].Contains("oIncomingPayments"))
            {
                bcHeader = Resources.AppStrings.BreadcrumbPaymentDetails;
            }
            else
            {
                bcHeader = Resources.AppStrings.LblDocumentDetailsHeader;
            }

            // The breadcrumb shows the document number that was just copied into hdnDocNum.
            BreadcrumbAddDocViewerDetails("PaymentDetails", bcHeader, false, hdnDocNum.Value);

            // Fixed context value that tells the client this view is a payment.
            hdnContext.Value = "payment";

            string[] attachmentDocTypes = Global.CustomerPortalConfig.AttachmentDocTypes;

            // The match is exact and case-sensitive: {"Invoices","Payments"} enables attachments,
            // while {"payments"}, an empty array or null does not.
            bool isAttachmentEnabled = ( attachmentDocTypes != null 
                                            && attachmentDocTypes.Length > 0 
                                            && attachmentDocTypes.Any(s => s.Equals("Payments")) );

            // bool.ToString writes "True" or "False" with a capital first letter.
            hdnIsAttachmentEnabled.Value = isAttachmentEnabled.ToString();
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            //This code "string currentResource" has been added to get if the current user language.
            string currentResource = GetCurrentResource(Request.PhysicalApplicationPath);
            bool IsUsingForeignCurrency = Global.CustomerPortalConfig.GetUserCurrencyType(CurrentUser.B1BusinessPartnerCurrency) == BPCurrencyType.Foreign;
            System.Xml.Xsl.XsltArgumentList xslArg = new System.Xml.Xsl.XsltArgumentList();
            xslArg.AddParam("localeResx", "", currentResource);
            xslArg.AddParam("currencyCode", "", UserCurrency.IsoCode);
            xslArg.AddParam("isForeignCurrency", "", IsUsingForeignCurrency);
            LoadExtension(xslArg);
            this.order.TransformArgumentList = xslArg;

            // The string form of Request.QueryString is the URL-encoded query, so the print page
            // receives the same parameters, such as b1datauri.
            print.NavigateUrl = "~/docviewers/PaymentDetailsPrint.aspx?" + Request.QueryString;

            // When Visible is false, ASP.NET does not render the list item at all.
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
