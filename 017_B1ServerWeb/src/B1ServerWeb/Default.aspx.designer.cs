namespace B1ServerWeb
{
    public partial class _Default
    {
        protected global::System.Web.UI.WebControls.Label lblLogDisplayTitle;
        protected global::System.Web.UI.WebControls.TextBox tbLog;
        protected global::System.Web.UI.WebControls.DropDownList ddlPreviousLogs;
    }
}
