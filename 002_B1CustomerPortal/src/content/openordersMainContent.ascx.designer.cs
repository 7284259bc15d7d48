namespace B1CustomerPortal.content
{
    public partial class openordersMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlOpenOrdersMain;
    }
}
