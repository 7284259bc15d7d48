namespace B1CustomerPortal.content
{
    public partial class openServiceCallsMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlClosedServiceCalls;
        protected System.Web.UI.WebControls.Literal ltlOpenServiceCallsMain;
    }
}
