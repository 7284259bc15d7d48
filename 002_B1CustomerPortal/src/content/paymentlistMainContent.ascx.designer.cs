namespace B1CustomerPortal.content
{
    public partial class paymentlistMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlPaymentListMain;
    }
}
