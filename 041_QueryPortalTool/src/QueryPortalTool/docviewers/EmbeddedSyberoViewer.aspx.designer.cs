namespace QueryPortalTool.docviewers
{
    public partial class EmbeddedSyberoViewer
    {
        protected global::System.Web.UI.WebControls.Literal ltlTitle;

        protected global::B1ClientEnabler.Core.UI.B1Validator B1Validator1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl iframe;

        protected global::System.Web.UI.WebControls.Panel MessagePanel;
    }
}
