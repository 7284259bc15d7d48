namespace B1ServerWeb
{
    public partial class Attachments
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlCompany;
        protected global::System.Web.UI.WebControls.TextBox tbAbsEntry;
        protected global::System.Web.UI.WebControls.Button btnGetAttachmentInfo;
        protected global::System.Web.UI.WebControls.HyperLink infoLink;
        protected global::System.Web.UI.WebControls.Literal litXML;
        protected global::System.Web.UI.WebControls.Repeater attachmentInfoList;
        protected global::System.Web.UI.WebControls.Label lblFileLinkList;
        protected global::System.Web.UI.WebControls.LinkButton lbDisplayUpdate;
        protected global::System.Web.UI.WebControls.Panel pnlUpdate;
        protected global::System.Web.UI.WebControls.FileUpload fuAttachment;
        protected global::System.Web.UI.WebControls.Button btnUploadFile;
        protected global::System.Web.UI.WebControls.Literal litFileUploadXML;
        protected global::System.Web.UI.WebControls.TextBox tbAbsEntryUpdate;
        protected global::System.Web.UI.WebControls.TextBox tbUniqueFileNameUpdate;
        protected global::System.Web.UI.WebControls.Button btnGenerateUpdateXML;
        protected global::System.Web.UI.WebControls.Label lblAttachmentUpdateURL;
        protected global::System.Web.UI.WebControls.Label lblUpdateValidationMessage;
        protected global::System.Web.UI.WebControls.TextBox tbUpdateXML;
        protected global::System.Web.UI.WebControls.Button btnDoUpdate;
        protected global::System.Web.UI.WebControls.Literal litUpdateResultXML;
    }
}
