namespace B1CustomerPortal.content
{
    public partial class errorpageMainContent
    {
        protected System.Web.UI.WebControls.Literal ltlErrorHeader;
        protected System.Web.UI.WebControls.Literal ltlError;
        protected System.Web.UI.WebControls.Literal ltlSupportPhone;
        protected System.Web.UI.WebControls.Literal ltlEmail;
        protected System.Web.UI.WebControls.HyperLink hlSupportMail;
        protected System.Web.UI.WebControls.Literal ltlThankYou;
    }
}
