namespace B1CustomerPortal.controls
{
    /// <summary>
    /// The bank transfer (ACH) screen of Payment.aspx (?payType=ACHPayment): the page writes the
    /// grid's total into lblBalance.
    /// </summary>
    public class ACHPaymentScreen : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Label lblBalance;
    }
}
