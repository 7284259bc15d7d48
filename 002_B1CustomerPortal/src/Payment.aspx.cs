/*
 * Shows a grid of the payment documents held in session under "DOCLIST" and sends the user back to
 * the payment list when that list is empty. The payType request parameter picks either the ACH
 * payment screen or the regular payment screen. The grid's PaymentAmount summary writes formatted
 * totals into the balance labels of the screen controls. Amount cells are formatted as currency.
 * Binding always comes from DocList through BindLoadingLines, which Page_Load and the DataBinding
 * handler share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using B1CustomerPortal.controls;
using B1CustomerPortal.objects;
using B1CustomerPortal.utility;
using Resources;
using DevExpress.Web;
using DevExpress.Web.Internal;
using B1ClientEnabler.Core.UI;
using System.Globalization;

namespace B1CustomerPortal
{
    public partial class Payment : BasePage
    {
        /// <summary>
        /// A missing session entry yields a fresh empty list that is not stored back, so changes
        /// persist only through the setter.
        /// </summary>
        private List<PaymentDocument> DocList
        {
            get {
                var docList = Session["DOCLIST"];
                if (docList != null) return (List<PaymentDocument>)docList;
                else return new List<PaymentDocument>();
            }
            set { Session["DOCLIST"] = value; }
        }
        #region Standard PageLifeCycle
        protected void Page_Load(object sender, EventArgs e)
        {
            // This covers both a missing and an empty session list.
            if (DocList.Count == 0)
            {
                Response.Redirect("~/payment/paymentlist");
                return;
            }
            // True unless the request is both a postback and a callback, so ordinary postbacks
            // also rebind.
            if (!IsPostBack || !IsCallback)
            {
                BindLoadingLines();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Any value other than exactly "ACHPayment", including a missing parameter, shows the
            // regular payment screen.
            var content = Request.Params["payType"];
            if ("ACHPayment".Equals(content))
            {
                achPayScreen.Visible = true;
                payScreen.Visible = false;
            }
            else
            {
                achPayScreen.Visible = false;
                payScreen.Visible = true;
            }
        }
        #endregion
        protected void gridDocuments_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
        {
            if (e.Item.FieldName == "PaymentAmount")
            {
                ContentPlaceHolder ph = (ContentPlaceHolder)Master.FindControl("MainContent");
                LocaleExtensions extensions = new LocaleExtensions();
                var payScreen = (UserControl)ph.FindControl("payScreen");
                if (payScreen != null)
                {
                    var amountText = Convert.ToDecimal(e.Value).ToString();
                    var totalAmount = extensions.FormatCurrency(amountText, UserCurrency.IsoCode);
                    ((System.Web.UI.WebControls.Label)payScreen.FindControl("lblOriginalBalance")).Text = totalAmount;
                    // A stored card amount replaces only the balance label and the summary text;
                    // the original balance keeps the grid total. For example, a grid total of 500
                    // with 200 in session shows 500 and 200.
                    if (Session["CREDIT_CARD_PAY_AMT"] != null)
                    {
                        amountText = Convert.ToDecimal(Session["CREDIT_CARD_PAY_AMT"]).ToString(CultureInfo.InvariantCulture);
                        totalAmount = extensions.FormatCurrency(amountText, UserCurrency.IsoCode);
                    }
                    Label lblBalance = (Label)payScreen.FindControl("lblBalance");
                    lblBalance.Text = totalAmount;
                    e.Text = lblBalance.Text;
                }

                // The ACH screen always shows the grid total. Because this block runs last, its
                // text wins for e.Text when both controls are found.
                payScreen = (UserControl)ph.FindControl("achPayScreen");
                if (payScreen != null)
                {
                    Label lblBalance = (Label)payScreen.FindControl("lblBalance");
                    lblBalance.Text = extensions.FormatCurrency(Convert.ToDecimal(e.Value).ToString(CultureInfo.InvariantCulture), UserCurrency.IsoCode);

                    e.Text = lblBalance.Text;
                }
            }
        }
        private void BindLoadingLines()
        {
            this.gridDocuments.DataSource = this.DocList;
            this.gridDocuments.DataBind();
        }

        protected void gridsHtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
        {
            if (e.DataColumn.FieldName.Contains("$") || e.DataColumn.FieldName.Contains("PaymentAmount"))
            {
                decimal value = 0;

                // Blank or unparsable values stay at 0, since TryParse leaves value at 0 on
                // failure.
                if (!string.IsNullOrWhiteSpace(e.CellValue.ToString()))
                {
                    decimal.TryParse(e.CellValue.ToString(), out value);
                }

                e.Cell.Text = PortalUtility.FormatCurrency(value, this.GetCurrency());
            }
        }

        protected void grid_DataBinding(object sender, System.EventArgs e)
        {
            // Skips rebinding when a source is already assigned, for example by Page_Load earlier
            // in the same request.
            if (gridDocuments.DataSource != null) return;

            BindLoadingLines();
        }
    }
}
