namespace B1ServerWeb
{
    public partial class MetaDataInstaller
    {
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Button btnsave;
        protected global::System.Web.UI.WebControls.Label lblmessage;
        protected global::System.Web.UI.WebControls.TextBox txtResult;
    }
}
