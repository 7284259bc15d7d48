namespace B1CustomerPortal.controls
{
    /// <summary>
    /// The card payment screen of Payment.aspx: the page writes the grid's total into
    /// lblOriginalBalance and the amount to pay (that total, or the card amount kept in
    /// Session["CREDIT_CARD_PAY_AMT"]) into lblBalance.
    /// </summary>
    public class PaymentScreen : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Label lblOriginalBalance;
        protected System.Web.UI.WebControls.Label lblBalance;
    }
}
