namespace B1CustomerPortal
{
    public partial class MyProfile
    {
        protected global::System.Web.UI.WebControls.Literal ltlTitle;

        protected global::B1ClientEnabler.Core.UI.B1Validator B1Validator1;

        protected global::System.Web.UI.WebControls.Literal ltlYourProfile;

        protected global::B1ClientEnabler.Core.UI.B1Xml businessPartners;

        protected global::DevExpress.Web.ASPxButton btnChangePassword;
    }
}
