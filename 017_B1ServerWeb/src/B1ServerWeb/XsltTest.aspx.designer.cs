namespace B1ServerWeb {
    
    
    public partial class XsltTest {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.Panel pnlInput;

        protected global::System.Web.UI.WebControls.DropDownList ddlCompany;

        protected global::System.Web.UI.WebControls.TextBox tbB1WebAPIUrl;

        protected global::System.Web.UI.WebControls.Button btnFetchXML;

        protected global::System.Web.UI.WebControls.TextBox tbInputXML;

        protected global::System.Web.UI.WebControls.LinkButton lbShowHideInputXML;

        protected global::System.Web.UI.WebControls.Panel pnlXSLT;

        protected global::System.Web.UI.WebControls.TextBox tbXSLT;

        protected global::System.Web.UI.WebControls.TextBox tbDocDate;

        protected global::System.Web.UI.WebControls.TextBox tbRawDate;

        protected global::System.Web.UI.WebControls.TextBox tbTransID;

        protected global::System.Web.UI.WebControls.TextBox tbMessageID;

        protected global::System.Web.UI.WebControls.TextBox tbRelDocEntry;

        protected global::System.Web.UI.WebControls.TextBox tbMessageReceivedTimeStamp;

        protected global::System.Web.UI.WebControls.Button btnApplyTemplate;

        protected global::System.Web.UI.WebControls.LinkButton lbShowHideXSLT;

        protected global::System.Web.UI.WebControls.Panel pnlResults;

        protected global::System.Web.UI.WebControls.TextBox tbResultXML;

        protected global::System.Web.UI.WebControls.LinkButton lbShowHideResults;

        protected global::System.Web.UI.WebControls.Label lblChangeMessageFolder;

        protected global::System.Web.UI.WebControls.Label lblChangeMessageType;

        protected global::System.Web.UI.WebControls.Label lblSkipProcessing;

        protected global::System.Web.UI.WebControls.Label lblAttemptRetry;

        protected global::System.Web.UI.WebControls.LinkButton lbHelp;

        protected global::System.Web.UI.WebControls.Panel pnlHelp;
    }
}
