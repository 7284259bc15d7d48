namespace B1CustomerPortal.content
{
    public partial class newServiceCallsMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlServerCallsMain;
    }
}
