public partial class Test
{
    protected global::System.Web.UI.UpdateProgress progressPanel;

    protected global::System.Web.UI.UpdatePanel UpdatePanel1;

    protected global::System.Web.UI.WebControls.DropDownList ddlCompany;

    protected global::System.Web.UI.WebControls.DropDownList ddlCategory;

    protected global::System.Web.UI.WebControls.DropDownList ddlQueryList;

    protected global::System.Web.UI.WebControls.Button btnLoadQueryDef;

    protected global::System.Web.UI.WebControls.TextBox tbQueryDef;

    protected global::System.Web.UI.WebControls.Label lblQueryURL;

    protected global::System.Web.UI.WebControls.TextBox tbQueryStringParams;

    protected global::System.Web.UI.WebControls.DropDownList ddlAcceptType;

    protected global::System.Web.UI.WebControls.Button btnRunQuery;

    protected global::System.Web.UI.WebControls.HyperLink lnkQueryGrid;

    protected global::System.Web.UI.WebControls.TextBox tbQueryXML;

    protected global::System.Web.UI.WebControls.HyperLink hlSampleQueryLink;
}
