/*
 * Shows the signed-in customer's total balance and decides whether the pay-now link appears.
 * Page_Load stores the user's branch in session and takes the currency code from a Web Forms
 * B1BasePage or an MVC view model. It then checks payment options for that currency, fetches
 * balance XML for the user's web ID and formats the first row.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using System.Web.Mvc;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.controls
{
    public partial class BalancePayNow : System.Web.UI.UserControl {
        protected void Page_Load(object sender, EventArgs e) {

            if (!Page.IsPostBack || !Page.IsCallback) {

                // BRANCHID is reset to empty and replaced by the user's branch only when branches
                // are configured and the user has one.
                Session.Add("BRANCHID", "");
                
                if (Global.CustomerPortalConfig.ConfiguredBranches != null &&
                    Global.CustomerPortalConfig.ConfiguredBranches.Count() > 0 && !string.IsNullOrWhiteSpace(B1AuthenticationResultData.CurrentAuthenticationResultData.B1UserBranch)) {
                    Session["BRANCHID"] = B1AuthenticationResultData.CurrentAuthenticationResultData.B1UserBranch;
                }
                
                // Stays null when the page is neither type or the model is not an IBaseModel, and
                // that null is passed to the currency and gateway lookups.
                string currencyCode = null;
                if (Page is B1BasePage) {
                    B1BasePage webpage = (B1BasePage)Page;
                    currencyCode = webpage.B1UserData.B1BusinessPartnerCurrency;
                } else if (Page is ViewPage)
                {
                    IBaseModel model = (Page as ViewPage).Model as IBaseModel;
                    if (model != null)
                    {
                        currencyCode = model.UserCurrencyCode;
                    }
                }
                Currency userCurrency = Global.CustomerPortalConfig.GetUserCurrency(currencyCode);

                CreditCardConfiguration ccConfig = Global.CustomerPortalConfig.CCGatewayConfig.CCreditCardConfiguration.Find(x => x.Currency == currencyCode);
                CreditCardConfiguration gatewayConfig = Global.CustomerPortalConfig.GetGatewayForCurrency(currencyCode);
                // ACH applies only to USD accounts; otherwise the link depends on the currency's
                // gateway having card payments enabled.
                if (Global.CustomerPortalConfig.EnableACHPayments && userCurrency.IsoCode == "USD")
                {
                    hlPayNow.Visible = true;
                }
                else if (gatewayConfig != null && gatewayConfig.EnableCreditCardPayments)
                {
                    hlPayNow.Visible = true;
                }
                else
                {
                    hlPayNow.Visible = false;
                }

                GlanceData.URI += string.Format("&b1webid={0}", B1ClientEnabler.Core.Data.B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebID);
                GlanceData.DataBind();

                DataSet ds = new DataSet();
                XmlReader xmlReader = new XmlTextReader(new StringReader(GlanceData.Data));
                ds.ReadXml(xmlReader);

                DataTable dtGlance = ds.Tables.Count > 0 ? ds.Tables[0] : null;

                // With no table or no rows the literal keeps its markup text; a DBNull BALANCE
                // shows as zero, and invariant culture makes "1234.50" parse the same under any
                // thread culture.
                if (dtGlance != null && dtGlance.Rows.Count > 0)
                {
                    decimal totalBalanceDue = 0;
                    DataRow glanceRow = dtGlance.Rows[0];
                    if (glanceRow["BALANCE"] != DBNull.Value)
                        totalBalanceDue = Convert.ToDecimal(glanceRow["BALANCE"], CultureInfo.InvariantCulture);

                    string formattedTotalBalanceDue =
                        utility.PortalUtility.FormatCurrency(totalBalanceDue, Global.CustomerPortalConfig.GetUserCurrency(currencyCode));
                    ltlBalanceAmount.Text = formattedTotalBalanceDue;
                }
            }
        }
    }
}
