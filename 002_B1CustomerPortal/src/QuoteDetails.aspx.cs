/*
 * Displays one sales quotation or draft through the order B1Xml control. On the first request,
 * Page_Load builds the XSLT argument list, including an isDraft flag taken from the data URI, and
 * sets the print link and the email menu item. Page_PreRender then adds the branch name to that
 * list and fills hidden fields plus the approved-note and customer-reference text boxes from the
 * payload. When the request carries SendMail=true, it redirects to the same URL with that
 * parameter cut off.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using B1ClientEnabler.Core.Data;
using DevExpress.Web;
using Resources;
using welnoTra.BLL;
using welnoTra.BLL.Objects;
using System.Xml.Xsl;
using Portals.Shared.Email;

namespace B1CustomerPortal
{
    public partial class QuoteDetails : BasePage
    {
        public const string B2B_ROLE = "B2B";

        #region Properties

        /// <summary>
        /// Read-only public access to the designer-declared order control.
        /// </summary>
        public B1Xml Order
        {
            get { return order; }
        }

        #endregion

        #region Event Handlers
        
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // get customized branch name by ID
            var branchId = order.GetXPathValueFromPayload(@"BOM/BO/Documents/row/BPL_IDAssignedToInvoice");
            var branchName = GetBranchName(branchId);
            // Appends to the list Page_Load assigned, so Load must already have run and set
            // TransformArgumentList.
            this.order.TransformArgumentList.AddParam("branchName", "", branchName);

            hdnCardCode.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/CardCode");
            hdnDocEntry.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocEntry");
            hdnDocNum.Value = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/DocNum");
            hdnDocType.Value = order.GetXPathValueFromPayload("/BOM/BO/AdmInfo/Object");

            // Both text boxes are overwritten from the payload on every render, postbacks
            // included, so any value typed in is replaced by the stored one.
            txtApprovedNote.Text = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/U_V33_WebApprovedComments");
            txtCustRefNo.Text = order.GetXPathValueFromPayload("/BOM/BO/Documents/row/NumAtCard");
            
            DocumentEmailSessionManager.AddSessionDocument(this.order, emailDocument);
            string breadcrumbLableKey = String.Empty;
            // Drafts share the quote breadcrumb, so a URI containing either oQuotations or oDrafts
            // shows the quote details label.
            if (Request["b1datauri"].Contains("oQuotations") || Request["b1datauri"].Contains("oDrafts"))
            {
                breadcrumbLableKey = AppStrings.BreadcrumbQuoteDetails;
            }
            else breadcrumbLableKey = AppStrings.LblDocumentDetailsHeader;

            // set breadcrumb for Docviewer
            base.BreadcrumbAddDocViewerDetails("QuoteDetails", breadcrumbLableKey, false, hdnDocNum.Value);


            hdnContext.Value = "quote";

            string[] attachmentDocTypes = Global.CustomerPortalConfig.AttachmentDocTypes;
            // Same attachment rule as for other document types, using the exact, case-sensitive
            // name Quotes.
            bool isAttachmentEnabled = attachmentDocTypes != null && attachmentDocTypes.Length > 0
                && attachmentDocTypes.Any(s => s.Equals("Quotes"));
            hdnIsAttachmentEnabled.Value = isAttachmentEnabled.ToString();

            if (Request["SendMail"] != null)
            {
                string v = Request["SendMail"];
                bool value = false;
                // Any value bool.TryParse cannot read as true leaves value false, so SendMail=1
                // does not redirect.
                bool.TryParse(v, out value); 
                if (value == true)
                {
                    string url = Request.Url.AbsoluteUri;
                    // Cuts one character before SENDMAIL, dropping the preceding ? or & and
                    // everything after it; for example,
                    // .../QuoteDetails.aspx?b1datauri=x&SendMail=true becomes
                    // .../QuoteDetails.aspx?b1datauri=x. Upper-casing makes the search ignore
                    // case.
                    url = url.Substring(0, url.ToUpper().IndexOf("SENDMAIL") - 1);

                    // The reloaded URL lacks SendMail, so the next render does not redirect again.
                    Response.Redirect(url);
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                ClientUOW uow = null;
                string isShowUoM = "false";
                string showPrice = "true";
                string docEntry = String.Empty;

                // Computed only on the first request and handed to the stylesheet as a bool
                // isDraft parameter.
                bool isDraft = Request["b1datauri"].Contains("oDrafts");

                if (B1ClientEnabler.Core.B1ClientRegistry.UOWManager != null)
                {
                    uow = B1ClientEnabler.Core.B1ClientRegistry.UOWManager.GetCurrentUOW();
                }
                string localeResx = BasePage.GetCurrentResource(Request.PhysicalApplicationPath);
                bool isForeignCurreny = Global.CustomerPortalConfig.GetUserCurrencyType(this.CurrentUser.B1BusinessPartnerCurrency) == BPCurrencyType.Foreign;

                ExtractB1DocEntry();
                if (Session["RelatedDocEntry"] != null)
                {
                    docEntry = Session["RelatedDocEntry"].ToString();
                }

                
                // With no RelatedDocEntry in session, docEntry is empty and the URI becomes
                // /object/display/oQuotations/.aspx.
                var data = uow.GetB1Data("/object/display/oQuotations/" + docEntry + ".aspx");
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
                    // The session value is applied only with a B2B license and the B2B role, and
                    // lowercasing turns True into true.
                    if (Session["showPrice"] != null) showPrice = Session["showPrice"].ToString().ToLower();
                }
                xslt.AddParam("showPrice", "", showPrice);
                xslt.AddParam("isDraft", "", isDraft);

                LoadExtension(xslt);
                // assign
                this.order.TransformArgumentList = xslt;



                // print button
                hlPrint.NavigateUrl = "~/docviewers/QuoteDetailsPrint.aspx?" + Request.QueryString.ToString();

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

        #endregion
    }
}
