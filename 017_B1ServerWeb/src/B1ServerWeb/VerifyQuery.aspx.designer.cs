namespace B1ServerWeb
{
    public partial class VerifyQuery
    {
        protected global::System.Web.UI.UpdateProgress progressPanel;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Panel ErrorPanel;
        protected global::System.Web.UI.WebControls.TextBox LiveQuery;
        protected global::System.Web.UI.WebControls.Button RunLiveQuery;
        protected global::System.Web.UI.WebControls.Panel LiveQueryResult;
        protected global::System.Web.UI.WebControls.DropDownList LocalCompanyList;
        protected global::System.Web.UI.WebControls.DropDownList LocalCatagoryList;
        protected global::System.Web.UI.WebControls.DropDownList LocalQueryList;
        protected global::System.Web.UI.WebControls.Panel Local;
        protected global::System.Web.UI.WebControls.TextBox RemoteServer;
        protected global::System.Web.UI.WebControls.Button LoadQuery;
        protected global::System.Web.UI.WebControls.Panel Remote;
        protected global::System.Web.UI.WebControls.Table QueryTable;
        protected global::System.Web.UI.WebControls.Label lblQueryURL;
        protected global::System.Web.UI.WebControls.TextBox tbQueryStringParams;
        protected global::System.Web.UI.WebControls.Label RemoteQueryUrl;
        protected global::System.Web.UI.WebControls.TextBox RemoteQueryStringParams;
        protected global::System.Web.UI.WebControls.Button btnRunQuery;
        protected global::System.Web.UI.WebControls.Panel PanelInd;
        protected global::System.Web.UI.WebControls.GridView LocalGrid;
        protected global::System.Web.UI.WebControls.GridView RemoteGrid;
        protected global::System.Web.UI.WebControls.HyperLink hlSampleQueryLink;
    }
}
