namespace B1CustomerPortal.content
{
    public partial class openquotesMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlOpenQuotesMain;
    }
}
