namespace B1ServerWeb {
    public partial class B1EnablerConfig {
        protected global::System.Web.UI.WebControls.TextBox tbConfigTextbox;
        protected global::System.Web.UI.WebControls.Button btnSaveConfig;
        protected global::System.Web.UI.WebControls.Button btnFormatXml;
        protected global::System.Web.UI.WebControls.Button btnValidateXml;
        protected global::System.Web.UI.WebControls.Label lblError;
    }
}
