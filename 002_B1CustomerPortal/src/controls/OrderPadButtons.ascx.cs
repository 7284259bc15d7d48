/*
 * Shows the place-order and create-quote buttons when the order pad is licensed, reading the
 * license from a Web Forms B1BasePage or an MVC view model. It then limits each button to users
 * that the OrderPadUtility checks authorize.
 */
using System;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using System.Web.Mvc;
using Portals.Shared.Orders;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.controls
{
    public partial class OrderPadButtons : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack || !this.Page.IsCallback)
            {
                if(this.Page is B1BasePage)
                {
                    B1BasePage webpage = (B1BasePage)this.Page;
                    // Global.B1WebAPI2 shows the buttons regardless of whether the licenses
                    // contain "ZPORCO".
                    ShowHideOrderQuoteButtons(Global.B1WebAPI2 || webpage.ProductLicenses.Contains("ZPORCO"));
                }
                else if(this.Page is ViewPage)
                {
                    IBaseModel model = (this.Page as ViewPage).Model as IBaseModel;
                    ShowHideOrderQuoteButtons(Global.B1WebAPI2 || model.IsCustomerPortalOrderPadLicensed);
                }                
            }
        }
   
        private void ShowHideOrderQuoteButtons(bool show)
        {
            if (show)
            {
                // With UseOrderPad10 the version-10 links replace the standard ones; otherwise
                // link visibility stays as set in markup.
                if (Global.OrderPadConfig.UseOrderPad10)
                {
                    hlPlaceOrder10.Visible = true;
                    hlCreateQuote10.Visible = true;
                    hlPlaceOrder.Visible = false;
                    hlCreateQuote.Visible = false;                    
                }
                placeOrderButton.Visible = OrderPadUtility.IsAuthorizedOrderCreate(Global.OrderPadConfig, B1AuthenticationResultData.CurrentAuthenticationResultData);
                placeQuoteButton.Visible = OrderPadUtility.IsAuthorizedQuoteCreate(Global.OrderPadConfig, B1AuthenticationResultData.CurrentAuthenticationResultData);
            }
            else
            {
                this.placeOrderButton.Visible = false;
                this.placeQuoteButton.Visible = false;
            }
        }
    }
}
