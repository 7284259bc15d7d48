namespace B1CustomerPortal.content
{
    public partial class accountbalanceMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlAcctBalanceContent;
    }
}
