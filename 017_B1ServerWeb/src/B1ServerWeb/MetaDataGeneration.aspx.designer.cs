namespace B1ServerWeb
{
    /// <summary>
    /// The controls of MetaDataGeneration.aspx, as its code-behind uses them (the first commit
    /// has no designer file for this page).
    /// </summary>
    public partial class MetaDataGeneration
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlCompany;
        protected global::System.Web.UI.WebControls.HiddenField hidPreviousCompanyName;
        protected global::System.Web.UI.WebControls.Label lblmessage;
        protected global::System.Web.UI.WebControls.Button Tab1;
        protected global::System.Web.UI.WebControls.Button Tab2;
        protected global::System.Web.UI.WebControls.Button Tab3;
        protected global::System.Web.UI.WebControls.Button Tab4;
        protected global::System.Web.UI.WebControls.Button Tab5;
        protected global::System.Web.UI.WebControls.Button Tab6;
        protected global::System.Web.UI.WebControls.Button Tab7;
        protected global::System.Web.UI.WebControls.Button Tab8;
        protected global::System.Web.UI.WebControls.MultiView MainView;
        protected global::System.Web.UI.WebControls.TextBox txtPostTrxNotScript;
        protected global::System.Web.UI.WebControls.DropDownList tbUdtName;
        protected global::System.Web.UI.WebControls.Repeater GVConfigSource;
        protected global::System.Web.UI.WebControls.Repeater GVConfigSourcePage;
        protected global::System.Web.UI.WebControls.CheckBox chkGVConfigSourceSelectCheckboxAll;
        protected global::System.Web.UI.WebControls.CheckBox chkGVConfigSourceOverWriteAll;
        protected global::System.Web.UI.WebControls.Label lblConfigRecEmpty;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Repeater GVConfigTarget;
        protected global::System.Web.UI.WebControls.DropDownList ddlCategory;
        protected global::System.Web.UI.WebControls.Repeater GVQuerySource;
        protected global::System.Web.UI.WebControls.CheckBox chkGVQuerySourceSelectAll;
        protected global::System.Web.UI.WebControls.CheckBox chkGVQuerySourceAlertQueryAll;
        protected global::System.Web.UI.WebControls.CheckBox chkGVQuerySourceSampleQueryAll;
        protected global::System.Web.UI.WebControls.CheckBox chkGVQuerySourceRemoveOnlyAll;
        protected global::System.Web.UI.WebControls.Button btnQueryAdd;
        protected global::System.Web.UI.WebControls.Repeater GVQueryTarget;
        protected global::System.Web.UI.WebControls.DropDownList ddlSPView;
        protected global::System.Web.UI.WebControls.TextBox txtObjectLike;
        protected global::System.Web.UI.WebControls.Label lblCustomSP;
        protected global::System.Web.UI.WebControls.TextBox txtCustomSP;
        protected global::System.Web.UI.WebControls.Label lblCustomView;
        protected global::System.Web.UI.WebControls.TextBox txtCustomView;
        protected global::System.Web.UI.WebControls.Repeater GVSPViewSource;
        protected global::System.Web.UI.WebControls.CheckBox chkGVSPViewSourceSelectAll;
        protected global::System.Web.UI.WebControls.Button btnAddSPView;
        protected global::System.Web.UI.WebControls.Repeater GVSPViewTarget;
        protected global::System.Web.UI.WebControls.DropDownList ddlUDTUDF;
        protected global::System.Web.UI.WebControls.TextBox tbTableName;
        protected global::System.Web.UI.WebControls.Repeater GVUDFSource;
        protected global::System.Web.UI.WebControls.CheckBox chkGVUDFSourceSelectCheckboxAll;
        protected global::System.Web.UI.WebControls.CheckBox chkGVUDFSourceRemoveOnlyAll;
        protected global::System.Web.UI.WebControls.Label lblUDFEmpty;
        protected global::System.Web.UI.WebControls.Button btnAddUDF;
        protected global::System.Web.UI.WebControls.Repeater GVUDFTarget;
        protected global::System.Web.UI.WebControls.Repeater GVUDTSource;
        protected global::System.Web.UI.WebControls.CheckBox chkGVUDTSourceSelectCheckboxAll;
        protected global::System.Web.UI.WebControls.Label lblUDTEmpty;
        protected global::System.Web.UI.WebControls.Button btnAddUDT;
        protected global::System.Web.UI.WebControls.Repeater GVUDTTarget;
        protected global::System.Web.UI.WebControls.Repeater GVUDOSource;
        protected global::System.Web.UI.WebControls.CheckBox chkGVUDOSourceSelectCheckboxAll;
        protected global::System.Web.UI.WebControls.Button btnAddUDO;
        protected global::System.Web.UI.WebControls.Repeater GVUDOTarget;
        protected global::System.Web.UI.WebControls.TextBox txtDisplayXML;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Button btnLoadGrid;
        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
