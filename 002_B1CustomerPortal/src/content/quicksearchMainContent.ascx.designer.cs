namespace B1CustomerPortal.content
{
    public partial class quicksearchMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlSearchMain;
    }
}
