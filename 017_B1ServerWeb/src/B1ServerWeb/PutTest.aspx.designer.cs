namespace B1ServerWeb
{
    public partial class PutTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
