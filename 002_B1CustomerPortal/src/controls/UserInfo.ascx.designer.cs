namespace B1CustomerPortal.controls
{
    public partial class UserInfo
    {
        protected System.Web.UI.WebControls.HyperLink hlUserName;
        protected System.Web.UI.WebControls.Literal ltlCompanyName;
    }
}
