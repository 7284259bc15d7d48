namespace B1ServerWeb
{
    public partial class Messages
    {
        protected global::System.Web.UI.UpdateProgress progressPanel;
        protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.DropDownList ddlCompany;
        protected global::System.Web.UI.WebControls.TextBox tbMsgId;
        protected global::System.Web.UI.WebControls.Button btnLoadMessage;
        protected global::System.Web.UI.WebControls.Button btnLoadInbox;
        protected global::System.Web.UI.WebControls.Button btnLoadOutbox;
        protected global::System.Web.UI.WebControls.Button btnLoadSent;
        protected global::System.Web.UI.WebControls.LinkButton btnLoadSchema;
        protected global::System.Web.UI.WebControls.Label lblMessageId;
        protected global::System.Web.UI.WebControls.TextBox tbMessageXML;
        protected global::System.Web.UI.WebControls.Button btnSendMessage;
        protected global::System.Web.UI.WebControls.TextBox tbStatus;
    }
}
