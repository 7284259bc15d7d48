namespace QueryPortalTool
{
    public partial class _401
    {
        protected global::System.Web.UI.WebControls.Literal Literal2;

        protected global::System.Web.UI.WebControls.Literal ltlErrorPage;

        protected global::System.Web.UI.WebControls.Literal Literal1;

        protected global::System.Web.UI.WebControls.Literal errorLiteral;

        protected global::System.Web.UI.WebControls.Literal errorLiteral2;

        protected global::System.Web.UI.WebControls.Literal ltlErrorPageMessage;

        protected global::System.Web.UI.WebControls.Literal back;
    }
}
