namespace B1CustomerPortal.content
{
    public partial class indexRightContent
    {
        protected System.Web.UI.WebControls.Literal ltlRightContent;
    }
}
