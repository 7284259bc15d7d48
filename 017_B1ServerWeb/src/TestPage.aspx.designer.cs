public partial class TestPage
{
    protected global::System.Web.UI.WebControls.TextBox txtCompany;

    protected global::System.Web.UI.WebControls.TextBox txtTransType;

    protected global::System.Web.UI.WebControls.Label lblUri;

    protected global::System.Web.UI.WebControls.TextBox tbXML;

    protected global::System.Web.UI.WebControls.Button btnDoUpdate;

    protected global::System.Web.UI.WebControls.Button btnInsert;

    protected global::System.Web.UI.WebControls.TextBox tbStatus;
}
